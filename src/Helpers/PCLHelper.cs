namespace EvraBex.Helpers
{
    /// <summary>
    /// Photo files cached in a folder of the app.
    /// </summary>
    public static class PCLHelper
    {
        public static Task SaveImage(byte[] image, string fileName, string folder)
        {
            Directory.CreateDirectory(folder);
            return File.WriteAllBytesAsync(Path.Combine(folder, fileName), image);
        }

        public static Task<bool> IsFileExist(string fileName, string folder) =>
            Task.FromResult(File.Exists(Path.Combine(folder, fileName)));

        /// <summary>
        /// Returns the file's bytes, or <paramref name="image"/> when there is no such file.
        /// </summary>
        public static async Task<byte[]> LoadImageV2(byte[] image, string fileName, string folder)
        {
            string path = Path.Combine(folder, fileName);
            return File.Exists(path) ? await File.ReadAllBytesAsync(path) : image;
        }
    }
}
