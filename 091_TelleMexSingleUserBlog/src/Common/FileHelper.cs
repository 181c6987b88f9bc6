/*
 * Stores blog data as files under a data folder. The site-wide XML documents (Index.xml,
 * Categories.xml, PostCategories.xml, PostComments.xml) sit at the top of that folder, and each
 * post id has its own subfolder holding post.txt and Comments.xml. Each Get method for an XML
 * document loads the file if it is present, or else returns a new document holding only its named
 * root element. Callers edit that document and hand it back to the matching Save method, which
 * writes through SaveDocument. Writes first call EnsureDirectory to create the parent folder of
 * the target path; when it reports failure, the write is skipped without an error.
 */
namespace TelleMex.SingleUserBlog.Common
{
    using System.IO;
    using System;
    using System.Xml;

    public class FileHelper
    {
        /// <summary>
        /// Private constructor, because every member is static and the class is never instantiated.
        /// </summary>
        private FileHelper() { }

        /// <summary>
        /// Deletes the folder recursively, then calls EnsureDirectory on the same path. Any
        /// exception, such as the folder not existing, is written to the console and not rethrown,
        /// and in that case EnsureDirectory is not reached.
        /// </summary>
        public static void ClearFolderContent(string dataFolderPath)
        {
            try
            {
                Directory.Delete(dataFolderPath, true );
                EnsureDirectory(dataFolderPath);
            }
            catch (Exception ex) {
                System.Console.WriteLine(ex.Message);
            }
        }

        public static void SaveImage(byte[] image, string dataFolderPath, string fileName)
        {
            // Only the file-name part is kept, so a name carrying folders such as 'a/b/pic.png' is
            // saved as 'pic.png' directly inside dataFolderPath.
            fileName = Path.GetFileName( fileName );
            string path = (Path.Combine( dataFolderPath, fileName ));
            // EnsureDirectory receives the full file path here, so it creates dataFolderPath (the
            // part before the last separator) if it is missing.
            EnsureDirectory(path);
            using (FileStream fs = new FileStream( path, FileMode.OpenOrCreate))
            {
                fs.Write( image, 0, image.Length);
            }
        }

        /// <summary>
        /// Returns a file name, not a path, that does not exist in the folder at the time of the
        /// check. 'pic.png' comes back as is if it is free; otherwise the loop tries 'pic_1.png',
        /// 'pic_2.png' and so on, and returns the first one that is free.
        /// </summary>
        public static string GetUniqueImageName( string dataFolderPath, string fileName)
        {
            string path = string.Empty;
            EnsureDirectory(dataFolderPath);
            string extension = Path.GetExtension(fileName);
            fileName = Path.GetFileNameWithoutExtension(fileName);
            path = Path.Combine( dataFolderPath, fileName );
            int i = 1;
            // The extension is added only for the existence check and at the end, so the counter
            // goes between the base name and the extension.
            while(File.Exists(path + extension))
            {
                path = Path.Combine(dataFolderPath, fileName + "_" + i.ToString());
                i++;
            }
            path = path + extension;
            return  Path.GetFileName(path);
        }

        /// <summary>
        /// Loads Index.xml, or builds an empty document with an 'Index' root when the file does not
        /// exist. A file that exists but is not well-formed XML makes Load throw.
        /// </summary>
        public static XmlDocument GetDataIndex( string dataFolderPath )
        {
            string filePath = Path.Combine(dataFolderPath, "Index.xml");

            XmlDocument indexDoc = new XmlDocument();

            if (File.Exists(filePath))
            {
                indexDoc.Load(filePath);
            }
            else
            {
                XmlElement root = indexDoc.CreateElement("Index");

                indexDoc.AppendChild(root);
            }

            return indexDoc;
        }

        /// <summary>
        /// Same pattern as GetDataIndex, for Categories.xml with a 'Categories' root.
        /// </summary>
        public static XmlDocument GetCategories( string dataFolderPath )
        {
            string filePath = Path.Combine(dataFolderPath, "Categories.xml");

            XmlDocument categoriesDoc = new XmlDocument();

            if (File.Exists(filePath))
            {
                categoriesDoc.Load(filePath);
            }
            else
            {
                XmlElement root = categoriesDoc.CreateElement("Categories");

                categoriesDoc.AppendChild(root);
            }

            return categoriesDoc;
        }

        /// <summary>
        /// Same pattern as GetDataIndex, for PostCategories.xml with a 'PostCategories' root.
        /// </summary>
        public static XmlDocument GetPostCategories( string dataFolderPath )
        {
            string filePath = Path.Combine(dataFolderPath, "PostCategories.xml");

            XmlDocument categoriesDoc = new XmlDocument();

            if (File.Exists(filePath))
            {
                categoriesDoc.Load(filePath);
            }
            else
            {
                XmlElement root = categoriesDoc.CreateElement("PostCategories");

                categoriesDoc.AppendChild(root);
            }

            return categoriesDoc;
        }

        /// <summary>
        /// Same pattern as GetDataIndex, for PostComments.xml with a 'PostComments' root.
        /// </summary>
        public static XmlDocument GetPostCommentsIndex(string dataFolderPath)
        {
            string filePath = Path.Combine(dataFolderPath, "PostComments.xml");

            XmlDocument indexDoc = new XmlDocument();

            if (File.Exists(filePath))
            {
                indexDoc.Load(filePath);
            }
            else
            {
                XmlElement root = indexDoc.CreateElement("PostComments");

                indexDoc.AppendChild(root);
            }

            return indexDoc;
        }

        /// <summary>
        /// Gets a post and returns it as a string.  Returns string.Empty if the post does not exist.
        /// </summary>
        /// <param name="dataFolderPath">The folder to look for the post.</param>
        /// <param name="postId">The unique identifer for the post.</param>
        /// <returns>The string represenation of the post data.</returns>
        public static string GetPostData(string dataFolderPath, string postId)
        {
            string postData = string.Empty;
            // The post body lives at <dataFolderPath>/<postId>/post.txt, and the whole file is
            // read as one string.
            string path = GetPostPath(dataFolderPath, postId);
            if(File.Exists(path))
            {
                using (StreamReader sr = new StreamReader(path))
                {
                    postData = sr.ReadToEnd();
                }
            }

            return postData;
        }
        
        /// <summary>
        /// Delete blog data
        /// </summary>
        /// <param name="dataFolderPath">The folder to look for the post.</param>
        /// <param name="postId">The unique identifer for the post.</param>        
        public static void DeletePost(string dataFolderPath, string postId)
        {
            string postData = string.Empty;
            // Removes the whole post folder recursively, so the post text and its Comments.xml go
            // together. A folder that does not exist is ignored.
            string path = GetPostFolderPath(dataFolderPath, postId);
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }

        /// <summary>
        /// Comments are kept per post in Comments.xml inside the post folder. A post with no file
        /// yet gets a document with an empty 'Comments' root.
        /// </summary>
        public static XmlDocument GetPostComments(string dataFolderPath, string postId)
        {
            XmlDocument commentsDoc = new XmlDocument();
            string path = Path.Combine(GetPostFolderPath(dataFolderPath, postId), "Comments.xml");
            if (File.Exists(path))
            {
                commentsDoc.Load(path);
            }
            else
            {
                XmlElement root = commentsDoc.CreateElement("Comments");
                commentsDoc.AppendChild(root);
            }
            return commentsDoc;
        }

        /// <summary>
        /// Creates the post folder if needed and overwrites post.txt with the given content. If
        /// EnsureDirectory fails, nothing is written. Any exception from writing is printed to the
        /// console instead of reaching the caller.
        /// </summary>
        public static void WritePost(string dataFolderPath, string postId, string postContent)
        {
            string path = GetPostPath(dataFolderPath, postId);
            try
            {
                if (EnsureDirectory(path))
                {
                    using (StreamWriter sw = new StreamWriter(path))
                    {
                        sw.Write(postContent);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Writes to the same Comments.xml path that GetPostComments reads, so a load-edit-save
        /// round trip updates one post's comments.
        /// </summary>
        public static void SavePostComments(string dataFolderPath, string postId, XmlDocument doc)
        {
            string path = Path.Combine(GetPostFolderPath(dataFolderPath, postId), "Comments.xml");
            SaveDocument(doc, path);
        }

        public static void SavePostCommentsIndex(string dataFolderPath, XmlDocument doc)
        {
            string path = Path.Combine(dataFolderPath, "PostComments.xml");
            SaveDocument(doc, path);
        }

        public static void SavePostCategories(string dataFolderPath, XmlDocument doc)
        {
            string path = Path.Combine(dataFolderPath, "PostCategories.xml");
            SaveDocument(doc, path);
        }

        public static void SaveCategories( string dataFolderPath, XmlDocument doc )
        {
            string path = Path.Combine(dataFolderPath, "Categories.xml");

             SaveDocument( doc, path );
        }

        public static void SaveIndex( string dataFolderPath, XmlDocument doc )
        {
            string path = Path.Combine(dataFolderPath, "Index.xml");

            SaveDocument( doc, path );
        }

        //
        // Support
        //
        private static string GetPostFolderPath(string dataFolderPath, string postId)
        {             
            // The post id is used directly as a folder name under the data folder.
            return Path.Combine( dataFolderPath, postId );
        }

        private static string GetPostPath(string dataFolderPath, string postId)
        {             
            return Path.Combine( GetPostFolderPath(dataFolderPath, postId), "post.txt");
        }

        /// <summary>
        /// Saves the document with indentation. XmlTextWriter with a null encoding writes UTF-8.
        /// Returns without writing when EnsureDirectory reports failure.
        /// </summary>
        public static void SaveDocument( XmlDocument doc, string filePath)
        {
            if (EnsureDirectory(filePath))
            {
                XmlTextWriter writer = new XmlTextWriter(filePath, null);
                writer.Formatting = Formatting.Indented;
                doc.Save(writer);
                writer.Close();
            }
        }

        /// <summary>
        /// Creates the folder part of fullPath, meaning everything before the last
        /// Path.DirectorySeparatorChar, and returns whether that succeeded. Example:
        /// 'C:\data\Posts\7\post.txt' yields 'C:\data\Posts\7'. A path with no separator, or with
        /// its only separator at index 0, returns false. Exceptions are printed to the console and
        /// also return false.
        /// </summary>
        private static bool EnsureDirectory( string fullPath )
        {
            try
            {
                int lastBackslashIndex = fullPath.LastIndexOf(Path.DirectorySeparatorChar);
                if (lastBackslashIndex < 1)
                {
                    return false;
                }

                string dirPath = fullPath.Substring( 0, lastBackslashIndex );

                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory( dirPath );
                }

                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine( e.ToString() );
                return false;
            }
        }
    }
}
