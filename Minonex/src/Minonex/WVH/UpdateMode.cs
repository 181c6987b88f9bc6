namespace Minonex.WVH
{
	/// <summary>
	/// What calling a service method (SvcMethod) does to the service's data: only reads it
	/// (None, READ, View, NoOp, DataAccess, Local), or changes it and in which way (Create,
	/// Update, Partial, Full, READWRITE/RW, ConfigUpdate, ...), and who may call it (SPAdmin) or
	/// on which setups (UNIFY, Rebootable, SM_UPDATE_ALL, IfExists).
	/// </summary>
	public enum UpdateMode
	{
		None,
		NoOp,
		READ,
		View,
		DataAccess,
		Local,
		Create,
		Update,
		Partial,
		Full,
		READWRITE,
		RW = READWRITE,
		ConfigUpdate,
		IfExists,
		SPAdmin,
		UNIFY,
		Rebootable,
		SM_UPDATE_ALL
	}
}
