using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace JaldeMex.ConfigBrowseProvider.Utilities
{
    /// <summary>
    /// Reads a project table, a dBase file: a header, one 32-byte descriptor a column ended by
    /// 0x0D, then fixed-width records, each led by its deletion flag.
    /// </summary>
    internal static class DbfTable
    {
        /// <summary>
        /// The records that are not deleted, each column's text trimmed; none when the file is
        /// missing.
        /// </summary>
        public static IEnumerable<IDictionary<string, string>> Read(string path, Encoding encoding)
        {
            if (!File.Exists(path))
            {
                yield break;
            }

            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                reader.ReadBytes(4);
                var recordCount = reader.ReadInt32();
                var headerLength = reader.ReadInt16();
                reader.BaseStream.Position = 32;

                var columns = new List<KeyValuePair<string, int>>();
                for (var first = reader.ReadByte(); first != 0x0D; first = reader.ReadByte())
                {
                    var descriptor = reader.ReadBytes(31);
                    var name = (char)first + Encoding.ASCII.GetString(descriptor, 0, 10).Split('\0')[0];
                    columns.Add(new KeyValuePair<string, int>(name, descriptor[15]));
                }

                reader.BaseStream.Position = headerLength;
                for (var index = 0; index < recordCount; index++)
                {
                    var isDeleted = reader.ReadByte() == '*';
                    var record = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var column in columns)
                    {
                        record[column.Key] = encoding.GetString(reader.ReadBytes(column.Value)).Trim();
                    }

                    if (!isDeleted)
                    {
                        yield return record;
                    }
                }
            }
        }
    }
}
