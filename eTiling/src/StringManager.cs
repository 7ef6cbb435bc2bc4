/*
 * Looks up localized strings by key from the ResourceStrings resources in the assembly that
 * contains FormMain.
 */
using System;
using System.Resources;
namespace eTiling
{
	class StringManager
	{
		#region [ ResourceManager ]
		public ResourceManager _resourceManager;
		#endregion

		public StringManager()
		{
			_resourceManager = new ResourceManager("eTiling.ResourceStrings", typeof(FormMain).Assembly);
		}

		public string GetString(string strMsgString)
		{
			string ret = String.Empty;

			try
			{
				ret = _resourceManager.GetString(strMsgString);
			}
			catch(Exception e)
			{
				// The original error is kept as the inner exception; a missing key returns null
				// instead of failing.
				throw(new Exception("GetString Failed.",e));
			}

			return ret;
		}
	}
}
