/*
 * Adds columns from one DataTable to another by matching rows on a shared key column.
 * JoinDataTable puts copies of both tables in a temporary DataSet linked by a relation, builds a
 * list of "Relation.Column alias" entries and passes it to an instance. CreateJoinTable parses
 * that list, builds the result schema and fills it row by row through GetParentRow. The parsed
 * list is kept in a field between the two steps, so FillJoinTable relies on ParseColNames having
 * run first.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Belnelia.SupplyChain.DotNet.Util
{
    public class DtJoinHelper
    {
        DataSet ds;
        string tableName;
        List<ColumnInfo> columnInfoList;

        public static void JoinDataTable(string tableName, string colName, List<string> newColNames,
                             DataTable srcDt, ref DataTable destDt)
        {
            DataSet tmpDataSet = new DataSet();
            // The copies keep the caller's tables out of the temporary DataSet, since a DataTable
            // can belong to only one DataSet.
            DataTable srcCopy = srcDt.Copy();

            // An empty source leaves destDt unchanged.
            if (srcCopy.Rows.Count == 0) return;

            // A relation needs the same CaseSensitive setting on both tables; with true, a key
            // "ab" does not match "AB".
            srcCopy.CaseSensitive = true;
            tmpDataSet.Tables.Add(srcCopy);

            DataTable destCopy = destDt.Copy();
            // Renaming avoids a table-name clash with the source copy inside the DataSet.
            destCopy.TableName = "DtCopy";
            destCopy.CaseSensitive = true;
            tmpDataSet.Tables.Add(destCopy);

            // The source is the parent and the destination the child. With constraints off,
            // destination keys need no match, but a destination key found in more than one source
            // row makes GetParentRow throw.
            tmpDataSet.Relations.Add("JoinTable", srcCopy.Columns[colName], destCopy.Columns[colName], false);

            List<String> columnNameList = new List<string>();

            foreach (string newColName in newColNames)
            {
                // For example, "Price" becomes "JoinTable.Price Price".
                string relationColName = "JoinTable." + newColName + " " + newColName;
                columnNameList.Add(relationColName);
            }

            foreach (DataColumn dc in destDt.Columns)
            {
                columnNameList.Add(dc.ColumnName);
            }
            DtJoinHelper jh = new DtJoinHelper(tableName, tmpDataSet);
            // The result holds the joined columns first, then the destination's own columns.
            destDt = jh.CreateJoinTable(destCopy, columnNameList);
        }
        public DtJoinHelper(string tableName, DataSet dataSet)
        {
            this.tableName = tableName;
            this.ds = dataSet;
        }

        /// <summary>
        /// colName comes in the form Table.Column newAlias
        /// </summary>
        public DataTable CreateJoinTable(DataTable srcTable, List<string> colNames)
        {
            DataTable dt = new DataTable(tableName);

            ParseColNames(colNames);

            foreach (ColumnInfo ci in columnInfoList)
            {
                DataColumn srcDc = srcTable.Columns[ci.ColumnName];
                string relName = ci.RelationName;
                if (relName != null)
                {
                    // Relation columns take their type and expression from the parent (source)
                    // table.
                    srcDc = srcTable.ParentRelations[relName].ParentTable.Columns[ci.ColumnName];
                }

                dt.Columns.Add(srcDc.ColumnName, srcDc.DataType, srcDc.Expression);
            }

            if (ds != null)
            {
                ds.Tables.Add(dt);
                FillJoinTable(dt, srcTable);
                // Removing the table after filling lets the caller add it to another DataSet.
                ds.Tables.Remove(dt);
            }

            return dt;
        }

        private void FillJoinTable(DataTable destTable, DataTable srcTable)
        {
            foreach (DataRow row in srcTable.Rows)
            {
                DataRow dr = destTable.NewRow();
                foreach (ColumnInfo ci in columnInfoList)
                {
                    if (ci.RelationName == null)
                    {
                        dr[ci.ColumnName] = row[ci.ColumnName];
                    }
                    else
                    {
                        DataRow pr = row.GetParentRow(ci.RelationName);
                        // A destination row with no matching source row keeps the column's default
                        // value.
                        if (pr != null)
                        {
                            dr[ci.ColumnName] = pr[ci.ColumnName];
                        }
                    }
                }

                destTable.Rows.Add(dr);
            }
        }

        private void ParseColNames(List<string> colNames)
        {
            columnInfoList = new List<ColumnInfo>();
            for (var iter = 0; iter <= colNames.Count - 1; iter++)
            {
                ColumnInfo ci = new ColumnInfo();
                // "JoinTable.Price Price" yields relation JoinTable and column Price, while "Qty"
                // yields column Qty with alias Qty.
                string[] aliases = colNames[iter].Trim().Split(' ');
                if (aliases.Length == 2)
                {
                    ci.ColumnAlias = aliases[1];
                }
                string[] names = aliases[0].Split('.');
                if (names.Length == 2)
                {
                    ci.RelationName = names[0].Trim();
                    ci.ColumnName = names[1].Trim();
                }
                else
                {
                    ci.ColumnName = names[0];
                    ci.ColumnAlias = ci.ColumnName;
                }
                columnInfoList.Add(ci);
            }
        }
        struct ColumnInfo
        {
            public string RelationName;
            public string ColumnName;
            public string ColumnAlias;
        }
    }
}
