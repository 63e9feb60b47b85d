/*
 * Extends CheckBoxList so the check state can be set before the items exist. The setter stores the
 * wanted values, and OnDataBinding applies them again once the base class has rebuilt Items.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace Zalvatro.Controls
{
    /// <summary>
    /// Check boxes for the items of DataSource, named and valued by DataField; SelectedItems are the
    /// checked ones, kept across postbacks.
    /// </summary>
    public class ListPicker : CheckBoxList
    {
        /// <summary>
        /// Holds the array last given to SelectedItems, which is applied again on each data
        /// binding.
        /// </summary>
        private string[] selected = new string[0];

        public string DataField
        {
            get { return DataTextField; }
            // Text and value come from the same field, so each box's label equals its value.
            set { DataTextField = value; DataValueField = value; }
        }

        public string[] SelectedItems
        {
            get
            {
                List<string> values = new List<string>();
                foreach (ListItem li in Items)
                {
                    if (li.Selected)
                    {
                        values.Add(li.Value);
                    }
                }
                return values.ToArray();
            }
            set
            {
                selected = value ?? new string[0];
                foreach (ListItem li in Items)
                {
                    // For example, values {"a","c"} over items a, b and c check a and c and clear
                    // b.
                    li.Selected = Array.IndexOf(selected, li.Value) >= 0;
                }
            }
        }

        protected override void OnDataBinding(EventArgs e)
        {
            base.OnDataBinding(e);
            SelectedItems = selected;
        }
    }
}
