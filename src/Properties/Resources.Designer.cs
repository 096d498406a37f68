namespace MellaVio.Properties
{
	/// <summary>
	/// Strongly typed access to Resources.resx: the language tables and the dialling codes.
	/// </summary>
	internal class Resources
	{
		private static System.Resources.ResourceManager resourceMan;

		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
					resourceMan = new System.Resources.ResourceManager("MellaVio.Properties.Resources", typeof(Resources).Assembly);
				return resourceMan;
			}
		}

		internal static string plEnglishPC
		{
			get { return ResourceManager.GetString("plEnglishPC"); }
		}

		internal static string plRussianPC
		{
			get { return ResourceManager.GetString("plRussianPC"); }
		}

		internal static string codes
		{
			get { return ResourceManager.GetString("codes"); }
		}
	}
}
