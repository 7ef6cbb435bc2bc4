namespace MiraTo
{
	/// <summary>
	/// Browsing of the Windows network (domains, servers, shares; mpr.dll). This system has no
	/// Windows network browser, so the enumerations find no resource.
	/// </summary>
	public static class Mpr
	{
		public enum RESOURCE_TYPE
		{
			RESOURCETYPE_ANY = 0,
			RESOURCETYPE_DISK = 1,
			RESOURCETYPE_PRINT = 2
		}

		public enum RESOURCE_DISPLAYTYPE
		{
			RESOURCEDISPLAYTYPE_GENERIC = 0,
			RESOURCEDISPLAYTYPE_DOMAIN = 1,
			RESOURCEDISPLAYTYPE_SERVER = 2,
			RESOURCEDISPLAYTYPE_SHARE = 3
		}

		[System.Flags]
		public enum RESOURCE_USAGE
		{
			RESOURCEUSAGE_CONNECTABLE = 1,
			RESOURCEUSAGE_CONTAINER = 2
		}

		public struct NETRESOURCE
		{
			public RESOURCE_TYPE dwType;
			public RESOURCE_DISPLAYTYPE dwDisplayType;
			public RESOURCE_USAGE dwUsage;
			public string lpRemoteName;
		}

		public static NETRESOURCE[] EnumTopLevelResource()
		{
			return new NETRESOURCE[0];
		}

		public static NETRESOURCE[] EnumChildResource(NETRESOURCE parent)
		{
			return new NETRESOURCE[0];
		}
	}
}
