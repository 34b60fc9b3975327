// Stand-in for COSystemLib.Tools.Excel (the maker's framework, not in this repository): reads a sheet through ExcelDataReader.
using System;
using System.Data;
using System.IO;
using ExcelDataReader;

namespace COSystemLib.Tools {
    public class Excel {
        // The sheet as a DataTable of text, its first row giving the column names; an empty SheetName means the first sheet.
        public DataTable Load(string Path, string SheetName) {
            using (FileStream stream = File.OpenRead(Path))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream)) {
                while (!string.IsNullOrEmpty(SheetName) && reader.Name != SheetName) {
                    if (!reader.NextResult()) {
                        throw new Exception("No sheet " + SheetName + " in " + Path);
                    }
                }
                DataTable table = new DataTable(reader.Name);
                for (bool header = true; reader.Read(); header = false) {
                    object[] row = new object[header ? reader.FieldCount : table.Columns.Count];
                    for (int i = 0; i < row.Length && i < reader.FieldCount; i++) {
                        row[i] = Convert.ToString(reader.GetValue(i));
                    }
                    if (header) {
                        foreach (object name in row) {
                            table.Columns.Add((string)name);
                        }
                    } else {
                        table.Rows.Add(row);
                    }
                }
                return table;
            }
        }
    }
}
