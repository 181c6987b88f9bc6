using System;

namespace Microsoft.Win32.Security.Win32Structs {
	// The enum types the TRUSTEE struct names (win32_api.cs), with the values of the Windows
	// AccCtrl.h definitions, 32-bit as in the C layout.

	// typedef enum _MULTIPLE_TRUSTEE_OPERATION { NO_MULTIPLE_TRUSTEE, TRUSTEE_IS_IMPERSONATE } ...
	public enum MULTIPLE_TRUSTEE_OPERATION
	{
		NO_MULTIPLE_TRUSTEE = 0,
		TRUSTEE_IS_IMPERSONATE = 1
	}

	// typedef enum _TRUSTEE_FORM { TRUSTEE_IS_SID, TRUSTEE_IS_NAME, TRUSTEE_BAD_FORM, ... } ...
	public enum TRUSTEE_FORM
	{
		TRUSTEE_IS_SID = 0,
		TRUSTEE_IS_NAME = 1,
		TRUSTEE_BAD_FORM = 2,
		TRUSTEE_IS_OBJECTS_AND_SID = 3,
		TRUSTEE_IS_OBJECTS_AND_NAME = 4
	}

	// typedef enum _TRUSTEE_TYPE { TRUSTEE_IS_UNKNOWN, TRUSTEE_IS_USER, ... } ...
	public enum TRUSTEE_TYPE
	{
		TRUSTEE_IS_UNKNOWN = 0,
		TRUSTEE_IS_USER = 1,
		TRUSTEE_IS_GROUP = 2,
		TRUSTEE_IS_DOMAIN = 3,
		TRUSTEE_IS_ALIAS = 4,
		TRUSTEE_IS_WELL_KNOWN_GROUP = 5,
		TRUSTEE_IS_DELETED = 6,
		TRUSTEE_IS_INVALID = 7,
		TRUSTEE_IS_COMPUTER = 8
	}
}
