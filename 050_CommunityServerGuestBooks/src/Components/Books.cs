/*
 * Loads guestbooks by application key through a per-site Hashtable held in CSCache, and reads from
 * the data provider when the table has no entry. When neither source has the book, the name is
 * treated as a username, and that member's book is created and then read back. UpdateBook encodes
 * the name, scrubs the description and censors both when the site enables censorship. It then
 * saves the book and reloads it with flush set, so the table holds the saved copy.
 */
using System;
using System.Collections;
using System.Web.Caching;
using CommunityServer.Components;

namespace CommunityServer.GuestBooks.Components 
{
	/// <summary>
	/// Loading, creating and updating guestbooks
	/// </summary>
	public class Books 
	{
		private Books() {}

		public static Book UpdateBook(Book book) 
		{
			book.Name = Globals.HtmlEncode(book.Name);
			book.Description = HtmlScrubber.Clean(book.Description, true, true);

			if (CSContext.Current.SiteSettings.EnableCensorship) 
			{
				book.Name = Transforms.CensorPost(book.Name);
				book.Description = Transforms.CensorPost(book.Description);
			}

			Sections.UpdateSection(book);
			// Passing flush as true clears the cached entry, so the book is read again from the
			// data provider.
			return GetBook(book.ApplicationKey, true);
		}

		public static Book GetBook(string name) 
		{
			return GetBook(name, false);
		}

		public static Book GetBook(string name, bool flush) 
		{
			// The table is per site settings: for settings ID 3 the key is "GuestBooks:3", and
			// entries inside it are keyed by name.
			string cacheKey = string.Format("GuestBooks:{0}", CSContext.Current.SiteSettings.SettingsID);
			Hashtable books = CSCache.Get(cacheKey) as Hashtable;
			if (books == null) 
			{
				books = new Hashtable();
				CSCache.Insert(cacheKey, books, 120, CacheItemPriority.BelowNormal);
			}

			if (flush)
				books[name] = null;

			Book book = books[name] as Book;
			if (book == null)
				book = GetBook(books, name);

			// a member's guestbook is created the first time it is requested
			if (book == null) 
			{
				// When no book exists, the name is looked up as a user. If that also fails, book
				// stays null and SectionNotFound is thrown below.
				User user = Users.GetUser(-1, name, false, true);
				if (user != null) 
				{
					Book newBook = new Book();
					newBook.Name = string.Format(ResourceManager.GetString("GuestBook_DefaultName"), name);
					newBook.EnableAnonymousPosting = false;
					newBook.DateCreated = DateTime.Now;
					newBook.GroupID = -1;
					newBook.Owners = user.Username;
					// The name is replaced by its validated key form, so the read after AddSection
					// uses that key and the table entry is stored under it.
					Globals.ValidateApplicationKey(name, out name);
					newBook.ApplicationKey = name;
					Sections.AddSection(newBook);
					book = GetBook(books, name);
				}
			}

			if (book == null)
				throw new CSException(CSExceptionType.SectionNotFound);

			return book;
		}

		/// <summary>
		/// A book found by the provider is put in the given table under the name it was asked for;
		/// a miss leaves the table unchanged.
		/// </summary>
		private static Book GetBook(Hashtable ht, string name) 
		{
			GuestBookDataProvider dp = GuestBookDataProvider.Instance();
			Book book = dp.GetBook(-1, name);
			if (book != null)
				ht[name] = book;
			return book;
		}
	}
}
