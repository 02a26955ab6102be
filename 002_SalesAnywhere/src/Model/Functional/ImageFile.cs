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

            // Needs a seekable stream whose Length is known and under 2 GB. A single Read may
            // return fewer bytes than asked, leaving the rest of the buffer zero.
            byte[] bArray = new byte[data.Length];
            using (FileStream fs = new FileStream(filePath, System.IO.FileMode.Create))
            {
                // The input stream is disposed here, so callers must not reuse it.
                using (data)
                    data.Read(bArray, 0, (int)data.Length);

                int length = bArray.Length;
                fs.Write(bArray, 0, length);

            }
        }
    }
}
