/*
 * Runs RegLangPack's Main in this process with Console.Out sent to a StringWriter, so each test
 * can check both the printed text and the files it wrote. Input po trees and output folders are
 * fresh temp folders, with one subfolder per culture.
 */
using System;
using System.Collections;
using System.IO;
using System.Resources;
using Xunit;

namespace Tests.Standalone
{
    public class RegLangPackTests
    {
        static string Main(params string[] args)
        {
            // The old writer is put back in finally, so a throwing Main cannot leave later tests
            // writing into this buffer.
            TextWriter old = Console.Out;
            StringWriter sw = new StringWriter();
            Console.SetOut(sw);
            try { Run.Main("RegLangPack", "Minonex.Tools.RegLangPack", args); }
            finally { Console.SetOut(old); }
            return sw.ToString();
        }

        [Fact]
        public void ListOptionPrintsEachLocaleWithItsName()
        {
            string output = Main("-l");
            Assert.Contains(" fr-CA" + Environment.NewLine, output);
            Assert.Contains("French fr" + Environment.NewLine, output);
        }

        [Fact]
        public void BuildsCultureResourcesFromPoFilesCustomEntriesFirst()
        {
            // fr holds two po files that both define "Save", and notaculture is not a culture
            // name. Only unify.fr.resources may appear, and it must keep "Enregistrer" from
            // wwp.fr.po over "Sauver" from main.po.
            string po = Run.TempDir(), outDir = Run.TempDir();
            Directory.CreateDirectory(Path.Combine(po, "fr"));
            Directory.CreateDirectory(Path.Combine(po, "notaculture"));
            File.WriteAllText(Path.Combine(po, "fr", "wwp.fr.po"), "msgid \"\"\nmsgstr \"\"\n\nmsgid \"Save\"\nmsgstr \"Enregistrer\"\n");
            File.WriteAllText(Path.Combine(po, "fr", "main.po"), "msgid \"Save\"\nmsgstr \"Sauver\"\nmsgid \"Cancel\"\nmsgstr \"Annuler\"\n");
            File.WriteAllText(Path.Combine(po, "notaculture", "main.po"), "msgid \"Save\"\nmsgstr \"x\"\n");

            string output = Main("-d", po, "-o", outDir);

            Assert.Contains("Created resources file: unify.fr.resources", output);
            Assert.Equal(new[] { "unify.fr.resources" }, Array.ConvertAll(Directory.GetFiles(outDir), Path.GetFileName));
            Hashtable read = new Hashtable();
            using (ResourceReader reader = new ResourceReader(Path.Combine(outDir, "unify.fr.resources")))
                foreach (DictionaryEntry e in reader) read[e.Key] = e.Value;
            // Two entries, Save and Cancel: the header entry with an empty msgid is not stored,
            // and the duplicate Save is kept once.
            Assert.Equal(2, read.Count);
            Assert.Equal("Enregistrer", read["Save"]);
            Assert.Equal("Annuler", read["Cancel"]);
        }

        [Fact]
        public void CultureFolderWithoutPoFilesLeavesNoResourcesFile()
        {
            string po = Run.TempDir(), outDir = Run.TempDir();
            Directory.CreateDirectory(Path.Combine(po, "de"));

            string output = Main("-d", po, "-o", outDir);

            // A culture folder with no po files is reported by name and leaves the output folder
            // empty.
            Assert.Contains("No resources processed in: de", output);
            Assert.Empty(Directory.GetFiles(outDir));
        }
    }
}
