using System;
using System.IO;
using Xamarin.Forms;

namespace SalesAnywhere.Model.Functional
{
    class ImageFile
    {
        /// <summary>
        /// Writes the stream to MyDocuments/Orders/&lt;location&gt;/&lt;name&gt;, replacing any
        /// file already there; CreateDirectory is a no-op if the folder exists.
        /// </summary>
        public void SavePicture(string name, Stream data, string location = "image")
        {

            string directoryPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "Orders", location);

            Directory.CreateDirectory(directoryPath);

            string filePath = Path.Combine(directoryPath, name);

            // Needs a seekable stream whose Length is known and under 2 GB. Reads from the start
            // until the stream ends, and only the bytes read are written.
            byte[] bArray = new byte[data.Length];
            using (FileStream fs = new FileStream(filePath, System.IO.FileMode.Create))
            {
                // The input stream is disposed here, so callers must not reuse it.
                int length = 0;
                using (data)
                {
                    data.Position = 0;
                    int read;
                    while (length < bArray.Length && (read = data.Read(bArray, length, bArray.Length - length)) > 0)
                        length += read;
                }

                fs.Write(bArray, 0, length);

            }
        }
    }
}
