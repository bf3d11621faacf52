/*
 * Holds the book's metadata, page layout, cover, output path and two finishing flags as public
 * fields, which XmlSerializer writes and reads as a whole. CopyData copies every field from
 * another instance in one pass.
 */
using System.IO;
using System.Xml.Serialization;

namespace CommonUnit
{
    /// <summary>
    /// The book's information, cover and output, kept in Temp\EPUBBuilder.epb between runs.
    /// Margins and paragraph spacing are in points, line spacing in percent.
    /// </summary>
    public class CEpubBookInfoSetting
    {
        public string Title = "";
        public string Subject = "";
        public string Author = "";
        public string CreateDate = "";
        public string Language = "en";
        public string ISBN = "";
        public string Publisher = "";
        public string Description = "";
        public uint Top = 10;
        public uint Bottom = 10;
        public uint Left = 10;
        public uint Right = 10;
        public uint LineSpacing = 150;
        public uint PgSpacing = 6;
        public string ImageFile = "";
        public string OutFile = "";
        public bool IsShowFinishedHint = true;
        public bool IsOpenFolder;

        public void CopyData(CEpubBookInfoSetting Source)
        {
            // GetFields with no flags returns every public field here, so OutFile and both flags
            // are copied as well; a null Source throws.
            foreach (System.Reflection.FieldInfo field in typeof(CEpubBookInfoSetting).GetFields())
            {
                field.SetValue(this, field.GetValue(Source));
            }
        }

        public static void SaveFile(string FileName, object Setting)
        {
            using (FileStream stream = File.Create(FileName))
            {
                // The serializer is built for CEpubBookInfoSetting, so Setting must be one;
                // File.Create replaces any earlier file.
                new XmlSerializer(typeof(CEpubBookInfoSetting)).Serialize(stream, Setting);
            }
        }

        public static CEpubBookInfoSetting LoadFile(string FileName)
        {
            using (FileStream stream = File.OpenRead(FileName))
            {
                // Fields absent from the file keep the defaults set above, since the serializer
                // runs the constructor first; a missing file throws.
                return (CEpubBookInfoSetting)new XmlSerializer(typeof(CEpubBookInfoSetting)).Deserialize(stream);
            }
        }
    }
}
