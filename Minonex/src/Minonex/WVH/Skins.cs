using System;

namespace Minonex.WVH
{
	// The refusals of a skin upload (the panel's skin forms and the engine's skin calls); each says what
	// is wrong, and the skin pages show its Message as it is.

	/// <summary>No style sheet was given with the skin (the message, when given, says more).</summary>
	public class StyleSheetNotSpecifiedException : Exception
	{
		public StyleSheetNotSpecifiedException(string message) : base(message == null || message.Length == 0 ? "No style sheet (.css) was specified for the skin." : message) {}
	}

	/// <summary>No zip of images was given with the skin.</summary>
	public class ZipNotSpecifiedException : Exception
	{
		public ZipNotSpecifiedException(string message) : base(message == null || message.Length == 0 ? "No zip file of images was specified for the skin." : message) {}
	}

	public class SkinInvalidCSSFileException : Exception
	{
		public SkinInvalidCSSFileException() : base("The style sheet of a skin must be a .css file.") {}
	}

	public class SkinInvalidZipFileException : Exception
	{
		public SkinInvalidZipFileException() : base("The images of a skin must come in a .zip file.") {}
	}

	public class SkinInvalidZipContentsException : Exception
	{
		public SkinInvalidZipContentsException() : base("The zip file may hold only images (.gif, .jpg, .jpeg).") {}
	}

	/// <summary>The organisation unit already has a skin of that name.</summary>
	public class SkinWithSameNameException : Exception
	{
		public SkinWithSameNameException() : base("A skin with the same name already exists.") {}
	}

	public class SkinMissingImagesException : Exception
	{
		public SkinMissingImagesException() : base("The zip file lacks images the skin needs.") {}
	}

	public class SkinMoreFilesException : Exception
	{
		public SkinMoreFilesException() : base("The zip file holds more files than a skin has.") {}
	}

	public class SkinMissingIconsException : Exception
	{
		public SkinMissingIconsException() : base("The zip file lacks icons the skin needs.") {}
	}

	public class SkinMissingReqdFilesException : Exception
	{
		public SkinMissingReqdFilesException() : base("The zip file lacks files the skin needs.") {}
	}

	/// <summary>The zip file holds folders a skin does not have.</summary>
	public class SkinAddnDirs : Exception
	{
		public SkinAddnDirs() : base("The zip file holds folders that a skin does not have.") {}
	}

	/// <summary>A skin the engine made itself cannot be edited.</summary>
	public class SkinSystemGeneratedException : Exception
	{
		public SkinSystemGeneratedException() : base("A system generated skin cannot be edited.") {}
	}

	/// <summary>The engine refuses to delete a skin it made itself.</summary>
	public class SystemGeneratedSkinDeletionException : Exception
	{
		public SystemGeneratedSkinDeletionException() : base("A system generated skin cannot be deleted.") {}
	}

	/// <summary>Only the organisation unit that owns a skin may delete it.</summary>
	public class SkinOwnersCanDeleteException : Exception
	{
		public SkinOwnersCanDeleteException() : base("Only the owner of the skin can delete it.") {}
	}
}
