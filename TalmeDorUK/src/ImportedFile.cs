/*
 * Holds an imported file's name and raw bytes. Both can be set only through the two-argument
 * constructor; the parameterless one leaves them null.
 */
namespace TalmeDor.UK
{
    public class ImportedFile
    {
        public string FileName { get; private set; }
        public byte[] Content { get; private set; }

        public ImportedFile()
        {
        }

        public ImportedFile(string fileName, byte[] content)
        {
            FileName = fileName;
            Content = content;
        }
    }
}
