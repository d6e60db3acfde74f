namespace PRITAVEL.Properties
{
    /// <summary>
    /// Strongly typed access to Resources.resx: the settings button image and the receipt font.
    /// </summary>
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new System.Resources.ResourceManager("PRITAVEL.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap gear
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("gear"); }
        }

        internal static byte[] lucida_console
        {
            get { return (byte[])ResourceManager.GetObject("lucida_console"); }
        }
    }
}
