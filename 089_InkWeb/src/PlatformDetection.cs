using System;
using Microsoft.Ink;

namespace InkWeb
{
	/// <summary>
	/// Detects ink and recognizer support on the client.
	/// </summary>
	public class PlatformDetection
	{
		/// <summary>
		/// Held as object rather than Ink so the field's declared type does not require the ink
		/// assembly; the first reference to Ink happens inside the try below.
		/// </summary>
		static private object ink =null;

        /// <summary>
        /// Checks to see if Ink is enabled on the client
        /// </summary>
        /// <returns>True when enabled.</returns>
        public static bool IsClientInkEnabled()
        {
            try
            {
                ink = new Ink();
                
                string assemblyName = ink.GetType().Assembly.FullName;
                Version version = GetVersionFromFullName( assemblyName );

                if( null == version )
                    return false;

                int major = version.Major;
                int minor = version.Minor;

                // Versions from 1.7 up, including any major version of 2 or more, count as
                // ink-enabled; 1.6 or 0.x return false.
                if( major < 2 )
                {
                    if( major == 1 && minor >= 7 )
                        return true;
                    else
                        return false;
                }
                else
                {
                    return true;
                }
            }
            catch(TypeLoadException)
            {
                // Perhaps some of the binaries are missing.
                return false;
            }
            catch(TypeInitializationException)
            {
                // Perhaps ink native failed to load. 
                // Or perhaps an Ink class was loaded in parallel
                // on another thread, and failed to load (but if loaded
                // first that would've made this method fail earlier).
                return false;
            }
            catch(System.Security.SecurityException)
            {
                return false;
            }
            finally
            {
                // Runs on every exit path, including the early returns, so the probe Ink object
                // never outlives the check.
                if(ink != null)
                    ((Ink)ink).Dispose();
            }
        }

		public static bool IsClientGestureRecognizerEnabled()
		{
			try
			{
				Recognizers recognizers = new Recognizers();
				foreach(Recognizer recognizer in recognizers )
				{         
					// Matched by exact display name; a recognizer installed under another name is
					// not counted.
					if( recognizer.Name == "Microsoft Gesture Recognizer" )
					{
						return true;
					}
				}
				return false;
			}
			catch
			{
				//If anything throws, assume not enabled.
				return false;
			}
		}

        // First try to grab the proper default recognizer.
        // If for some reason it's not set, grab English
        // (this is newly installed Windows)
        public static Recognizer GetDefaultRecognizer()
        {
            Recognizers recognizers = null;
            try
            {
                recognizers = new Recognizers();
            }
            catch
            {
                return null;
            }

            // A count of one or zero returns null without asking for a default.
            if (recognizers.Count > 1)  // Do we have more than one Recognizer available?
            {
				try
				{
					Recognizer recognizer = recognizers.GetDefaultRecognizer();
					// When no default is set, the loop keeps the last match, and the result stays
					// null if no recognizer has that name.
					if(null == recognizer)
					{
						//If default recognizer is not set, grab English
						foreach(Recognizer r in recognizers)
						{
							if(r.Name == "Microsoft English (US) Handwriting Recognizer")
							{
								recognizer = r;
							}
						}
					}
					return recognizer;
				}
				catch
				{
					//If anything throws, return null and let the caller call us again
					return null; 
				}
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the version number out of an assembly's full name.
        /// </summary>
        /// <returns>The version, or null if the version could 
        /// not be determined.</returns>
        private static Version GetVersionFromFullName( string assemblyName  )
        {
            // Splits a full name such as "Foo, Version=1.7.2500.0, Culture=neutral" on commas, so
            // every part after the first starts with a space; that is why the key compared below
            // is " Version" with its leading space.
            string[] propValues = assemblyName.Split(new char[]{','});
            foreach( string prop in propValues )
            {
                string[] v = prop.Split(new char[]{'='});
                if( v[0] == " Version" )
                {
                    // Throws if the text after '=' is not a valid version; only TypeLoadException,
                    // TypeInitializationException and SecurityException are caught by the caller.
                    return new Version( v[1] );
                }
            }
            return null;
        }
	}// class
}// namespace
