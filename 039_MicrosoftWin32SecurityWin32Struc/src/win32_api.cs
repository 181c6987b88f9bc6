using System;
using System.Runtime.InteropServices;

namespace Microsoft.Win32.Security.Win32Structs {
	//
	// The following structure defines a TRUSTEE, representing a user, group, or program account in the trustee form,
	// used for active access permissions.
	//
	// typedef struct _TRUSTEE {
	//   struct _TRUSTEE *pMultipleTrustee;
	//   MULTIPLE_TRUSTEE_OPERATION MultipleTrusteeOperation;
	//   TRUSTEE_FORM TrusteeForm;
	//   TRUSTEE_TYPE TrusteeType;
	//   LPTSTR ptstrName;
	// } TRUSTEE, *PTRUSTEE;
	[StructLayout(LayoutKind.Sequential)]
	public struct TRUSTEE
	{
		// struct _TRUSTEE*
		private IntPtr pMultipleTrustee;
		// MULTIPLE_TRUSTEE_OPERATION
		private MULTIPLE_TRUSTEE_OPERATION MultipleTrusteeOperation;
		// TRUSTEE_FORM
		private TRUSTEE_FORM TrusteeForm;
		//TRUSTEE_TYPE
		private TRUSTEE_TYPE TrusteeType;
		//   LPTSTR ptstrName;
		private IntPtr ptstrName;
	}
}
