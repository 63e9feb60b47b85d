/*
 * Builds a DataSet that already contains one string table, PItem, with the columns name and value,
 * so option rows can be added without defining the schema first.
 */
using System;
using System.Data;

namespace Zalvatro.Web.UserControls
{
    /// <summary>
    /// Typed DataSet of the option files: table PItem with the columns name and value.
    /// </summary>
    public class PItems : DataSet
    {
        private PItemDataTable tablePItem;

        public PItems()
        {
            // When the set is written as XML, DataSetName becomes the root element name and the
            // table name becomes the row element name.
            DataSetName = "PItems";
            tablePItem = new PItemDataTable();
            Tables.Add(tablePItem);
        }

        public PItemDataTable PItem
        {
            get { return tablePItem; }
        }

        public class PItemDataTable : DataTable
        {
            public PItemDataTable() : base("PItem")
            {
                Columns.Add("name", typeof(string));
                Columns.Add("value", typeof(string));
            }

            public DataRow AddPItemRow(string name, string value)
            {
                // The values fill the columns in order, name first and then value.
                return Rows.Add(name, value);
            }
        }
    }
}
