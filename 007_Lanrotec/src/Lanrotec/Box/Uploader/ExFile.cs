namespace Lanrotec.Box.Uploader
{
    public static class ExFile
    {
        public static string GetPathAndName( this Data.File file)
        {
            // Returns null for every file, so callers get no path or name from this extension.
            return null;
        }

    }

    
}
