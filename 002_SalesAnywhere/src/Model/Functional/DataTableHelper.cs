/*
 * Builds a DataTable from parallel lists of column names and types, appends rows whose string
 * values are parsed to each column's type, and lists a table's columns.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace SalesAnywhere.Model.Functional
{
    public class DataTableHelper
    {
        public static DataTable CreateTable(string tableName, List<string> colName, List<Type> types)
        {
            
            DataTable tbl = new DataTable(tableName);

            int cnt = 0;
            foreach (string col in colName)
            {
                // types is read by position, so it needs at least as many entries as colName.
                tbl.Columns.Add(col, types[cnt]);
                cnt++;
            }

            return tbl;
        }

        public static DataTable AddRowToTable(DataTable ori_table, List<string> colNames, List<Type> types,List<string> contents)
        {
            // The table passed in is filled and returned itself, not a copy. Null or empty
            // contents leave it unchanged.
            DataTable tbl = ori_table;
            if (contents == null || contents.Count == 0)
            {
                return tbl;
            }

            DataRow row = tbl.NewRow();
            int cnt = 0;
            foreach (string colName in colNames)
            {
                // Only string, int, double and bool values are converted, and a column of any
                // other type is left unset in the new row. A value that fails to parse throws
                // before the row is added to the table.
                if (types[cnt] == typeof(string))
                {
                    row[colName] = contents[cnt];
                }
                else if (types[cnt] == typeof(int))
                {
                    row[colName] = Int32.Parse(contents[cnt]);
                }
                else if (types[cnt] == typeof(double))
                {
                    row[colName] = Double.Parse(contents[cnt]);
                }
                else if (types[cnt] == typeof(Boolean))
                {
                    row[colName] = Boolean.Parse(contents[cnt]);
                }
               
                cnt++;
            }

            tbl.Rows.Add(row);
            
            return tbl;
        }
        public static List<string> GetAllColumnNames(DataTable ori_table)
        {
            List<string> colNames = new List<string>();
            foreach(DataColumn dc in ori_table.Columns)
            {
                colNames.Add(dc.ToString());
            }

            return colNames;
        }
    }
}
