/*
 * Runs a shipment list in a grid, with side controls that exercise the Helpers extensions on it. A
 * shipment list is bound to the grid through a BindingSource. The detail controls bind to that
 * same source, so they follow the current row. A header click sorts the list, which gives the grid
 * a new source, so the old source is emptied and the details are rebound. The text box decrypts on
 * every change, and the Encrypt and Decrypt buttons replace its contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Helpers;
using Model;

namespace Example
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // Set before the form runs, so errors reported later through General.ReportErrors go
            // to this controller rather than to the trace call-stack log.
            General.Accpac = new Accpac.Controller();
            Application.EnableVisualStyles();
            Application.Run(new ShipmentsForm());
        }
    }

    /// <summary>
    /// The calling program's part for each job: shipments in a grid and the controls that work on them.
    /// </summary>
    class ShipmentsForm : Form
    {
        private readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill };
        private readonly TextBox billTo = new TextBox();
        private readonly CheckBox selected = new CheckBox { Text = "Selected" };
        private readonly ComboBox customer = new ComboBox { Items = { "C100", "C200", "C300" } };
        private readonly TextBox key = new TextBox();
        private readonly TextBox text = new TextBox { Width = 250 };
        private readonly Label plain = new Label { Width = 300 };

        public ShipmentsForm()
        {
            Text = "Shipments awaiting billing";
            Width = 1000;
            Height = 500;

            // One column per Shipment property, taken by reflection; bool properties get a check
            // box column, everything else a text column.
            foreach (var p in typeof(Shipment).GetProperties())
            {
                DataGridViewColumn c = p.PropertyType == typeof(bool) ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
                c.Name = c.DataPropertyName = c.HeaderText = p.Name;
                // Programmatic mode stops the grid from sorting by itself; the header click
                // handler below does the sorting and sets the glyph.
                c.SortMode = DataGridViewColumnSortMode.Programmatic;
                grid.Columns.Add(c);
            }
            grid.Bind(new List<Shipment>
            {
                new Shipment { ShipmentNo = "SH1003", CustomerNo = "C200", BillToName = "Northwind Ltd", BillToAddress1 = "1 Harbour Rd", ShipToName = "Northwind Depot", ShipToAddress1 = "9 Dock St", ShipmentDate = new DateTime(2026, 12, 3) },
                new Shipment { ShipmentNo = "SH1001", CustomerNo = "C100", BillToName = "Acme Supply", BillToAddress1 = "12 Main St", ShipToName = "Acme Supply", ShipToAddress1 = "12 Main St", ShipmentDate = new DateTime(2026, 12, 1), InvoiceNo = "IN5001" },
                new Shipment { ShipmentNo = "SH1002", CustomerNo = "C300", BillToName = "Blue Hill Farm", BillToAddress1 = "RR 4", ShipToName = "Blue Hill Farm", ShipToAddress1 = "RR 4", ShipmentDate = new DateTime(2026, 12, 2) },
            });
            // A first click on a column sorts ascending and a second click on the same column
            // flips to descending.
            grid.ColumnHeaderMouseClick += (s, e) =>
            {
                // Captured before sorting, because SortByColumn replaces the grid's DataSource
                // with a new BindingSource over the sorted list.
                BindingSource before = (BindingSource)grid.DataSource;
                grid.SortByColumn<Shipment>(e.ColumnIndex);
                // Mono leaves a cleared binding listening to its control: an empty source gives it nothing to write to.
                before.DataSource = null;
                // The details must move to the new source or they would stay tied to the emptied
                // one.
                BindDetails();
            };
            BindDetails();

            ComboBox selectionMode = new ComboBox { Width = 150 };
            // Fills the combo with DataGridViewSelectionMode members and writes the chosen one
            // straight into grid.SelectionMode.
            selectionMode.InitFromEnumAndBind(typeof(DataGridViewSelectionMode), grid, "SelectionMode");
            // GetNamesAndValues gives member names, not descriptions, so this reads None=0,
            // Ascending=1, Descending=2.
            Label sortOrders = new Label { AutoSize = true, Text = "Sort orders: " + General.CollectionToString(EnumHelper.GetNamesAndValues(typeof(SortOrder)).Select(n => n.Name + "=" + (int)n.Value), ", ") };
            // SafeDecryptData yields an empty string for text that is not valid ciphertext or was
            // made with another key, so ordinary typing shows an empty plain value instead of
            // raising.
            text.TextChanged += (s, e) => plain.Text = "Plain: " + new Encryption(key.Text).SafeDecryptData(text.Text);

            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            panel.Controls.AddRange(new Control[]
            {
                Button("Select all", () => SetSelected(true)),
                Button("Clear all", () => SetSelected(false)),
                Button("Show selected", ShowSelected),
                new Label { Text = "Bill to", AutoSize = true }, billTo, selected, customer, selectionMode, sortOrders,
                new Label { Text = "Key", AutoSize = true }, key,
                Button("New key", () => key.Text = General.RandomString("ABCDEFGHJKLMNPQRSTUVWXYZ23456789", 16)),
                text,
                Button("Encrypt", () => text.Text = new Encryption(key.Text).EncryptData(text.Text)),
                Button("Decrypt", Decrypt),
                plain,
            });
            Controls.Add(grid);
            Controls.Add(panel);
        }

        /// <summary>
        /// Wraps a parameterless action so lambdas and method groups can serve as click handlers.
        /// </summary>
        private static Button Button(string caption, Action click)
        {
            Button b = new Button { Text = caption, AutoSize = true };
            b.Click += (s, e) => click();
            return b;
        }

        /// <summary>
        /// Binds the detail controls to the current shipment; a sort gives the grid a new data source.
        /// </summary>
        private void BindDetails()
        {
            // Clearing first keeps each control to a single binding, so repeated calls after each
            // sort do not stack bindings on the same property.
            foreach (Control c in new Control[] { billTo, selected, customer })
            {
                c.DataBindings.Clear();
            }
            billTo.Bind(grid.DataSource, "BillToName");
            selected.Bind(grid.DataSource, "Selected");
            customer.Bind(grid.DataSource, "CustomerNo");
        }

        private void SetSelected(bool value)
        {
            // Drawing is held off while every row changes, then turned back on once.
            grid.SuspendDrawing();
            // Writes the value into the Selected property of every bound shipment, not just the
            // cells.
            grid.SetColumnValue("Selected", value);
            grid.ResumeDrawing();
        }

        private void ShowSelected()
        {
            // The cast holds because Bind and SortByColumn both leave a BindingSource over a
            // List<Shipment>.
            List<Shipment> shipments = (List<Shipment>)((BindingSource)grid.DataSource).DataSource;
            string numbers = General.CollectionToString(shipments.Where(s => s.Selected).Select(s => s.ShipmentNo), ", ");
            Progress.UIMessage("Selected: " + (numbers ?? "none"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void Decrypt()
        {
            try
            {
                // DecryptData throws, for example a FormatException on text that is not base64,
                // and the error goes to ReportErrors rather than to the text box.
                text.Text = new Encryption(key.Text).DecryptData(text.Text);
            }
            catch (Exception ex)
            {
                General.ReportErrors(ex);
            }
        }
    }
}
