/*
 * Tests the control extensions from Helpers against real WinForms controls hosted on one shown
 * form. Each control is added to the form and the form is shown, so its data bindings become
 * active. Then the tests check that edits reach the bound object. Test parallelization is off for
 * the whole assembly, because these tests create UI objects and other tests change static state
 * such as General.Accpac and the trace listeners.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Helpers;
using Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public enum Mode
    {
        /// <summary>
        /// Only One has a description, so tests can tell a shown description apart from a plain
        /// member name.
        /// </summary>
        [Description("First one")]
        One,
        Two
    }

    public class Holder
    {
        public Mode Mode { get; set; }
        public string Text { get; set; }
        public bool Checked { get; set; }
    }

    public class ControlExtensionsTests : IDisposable
    {
        private readonly Form form = new Form();

        /// <summary>
        /// Showing the form after each add gives the control a binding context, so its bindings
        /// start moving values.
        /// </summary>
        private T Add<T>(T control) where T : Control
        {
            form.Controls.Add(control);
            form.Show();
            return control;
        }

        private DataGridView ShipmentGrid(List<Shipment> shipments)
        {
            DataGridView dgv = Add(new DataGridView());
            // The grid's columns are added before binding, and the test below expects Bind to keep
            // just these two columns.
            dgv.Columns.Add(new DataGridViewTextBoxColumn { Name = "ShipmentNo", DataPropertyName = "ShipmentNo" });
            dgv.Columns.Add(new DataGridViewCheckBoxColumn { Name = "Selected", DataPropertyName = "Selected" });
            dgv.Bind(shipments);
            return dgv;
        }

        private static List<Shipment> Shipments(params string[] numbers)
        {
            return numbers.Select(n => new Shipment { ShipmentNo = n }).ToList();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        [Fact]
        public void SuspendAndResumeDrawingAroundARefill()
        {
            ListBox list = Add(new ListBox());
            list.SuspendDrawing();
            list.Items.AddRange(new object[] { "a", "b" });
            list.ResumeDrawing();
            Assert.Equal(2, list.Items.Count);
        }

        [Fact]
        public void EnumListShowsDescriptionsAndBindsTheChosenValue()
        {
            ComboBox combo = Add(new ComboBox());
            Holder holder = new Holder();
            combo.InitFromEnumAndBind(typeof(Mode), holder, "Mode");
            // The combo shows descriptions where they exist, giving "First one" for One and the
            // plain name "Two".
            Assert.Equal(new[] { "First one", "Two" }, combo.Items.Cast<NameAndValue>().Select(n => n.Name));
            combo.SelectedValue = Mode.Two;
            Assert.Equal(Mode.Two, holder.Mode);

            ListBox list = Add(new ListBox());
            // This generic overload fills the list from the enum itself before binding it to Mode.
            list.Bind<Mode>(holder, "Mode");
            list.SelectedValue = Mode.One;
            Assert.Equal(Mode.One, holder.Mode);
        }

        [Fact]
        public void TextCheckAndListTextBindToProperties()
        {
            Holder holder = new Holder();
            TextBox tb = Add(new TextBox());
            CheckBox cb = Add(new CheckBox());
            ComboBox combo = Add(new ComboBox());
            tb.Bind(holder, "Text");
            cb.Bind(holder, "Checked");
            tb.Text = "typed";
            cb.Checked = true;
            Assert.Equal("typed", holder.Text);
            Assert.True(holder.Checked);

            Holder listHolder = new Holder();
            // On a ComboBox, Bind ties the Text property, so free text typed into it reaches the
            // holder.
            combo.Bind(listHolder, "Text");
            combo.Text = "listed";
            Assert.Equal("listed", listHolder.Text);
        }

        [Fact]
        public void GridShowsObjectsInItsOwnColumns()
        {
            DataGridView dgv = ShipmentGrid(Shipments("S1", "S2"));
            Assert.Equal(2, dgv.Columns.Count);
            // The grid's extra new-row placeholder is left out when the grid allows adding rows.
            Assert.Equal(2, dgv.Rows.Count - (dgv.AllowUserToAddRows ? 1 : 0));
            Assert.Equal("S2", dgv.Rows[1].Cells["ShipmentNo"].Value);
        }

        [Fact]
        public void NewShipmentsStartChosenForInvoicing()
        {
            DataGridView dgv = ShipmentGrid(Shipments("S1"));
            // A freshly created Shipment is already Selected, with no value set by the test.
            Assert.Equal(true, dgv.Rows[0].Cells["Selected"].Value);
        }

        [Fact]
        public void SetColumnValueClearsEveryShipment()
        {
            List<Shipment> shipments = Shipments("S1", "S2", "S3");
            DataGridView dgv = ShipmentGrid(shipments);
            dgv.SetColumnValue("Selected", false);
            Assert.All(shipments, s => Assert.False(s.Selected));
        }

        [Fact]
        public void SortByColumnFlipsFromAscendingToDescending()
        {
            DataGridView dgv = Add(new DataGridView());
            dgv.Columns.Add(new DataGridViewTextBoxColumn { Name = "ShipmentNo", DataPropertyName = "ShipmentNo" });
            // The raw list is assigned directly, not through Bind; SortByColumn still accepts it
            // and leaves a BindingSource over the sorted List behind.
            dgv.DataSource = Shipments("S2", "S3", "S1");

            dgv.SortByColumn<Shipment>(0);
            Assert.Equal(new[] { "S1", "S2", "S3" }, ((List<Shipment>)((BindingSource)dgv.DataSource).DataSource).Select(s => s.ShipmentNo));
            Assert.Equal(SortOrder.Ascending, dgv.Columns[0].HeaderCell.SortGlyphDirection);

            dgv.SortByColumn<Shipment>(0);
            // The second sort on the same column reverses the order, so S3, the largest, comes
            // first.
            Assert.Equal("S3", dgv.Rows[0].Cells[0].Value);
            Assert.Equal(SortOrder.Descending, dgv.Columns[0].HeaderCell.SortGlyphDirection);
        }

        [Fact]
        public void SortRefusesAnUnknownColumnOrADataSourceThatIsNoList()
        {
            DataGridView dgv = ShipmentGrid(Shipments("S1"));
            // An unknown column name is rejected with an ArgumentException rather than giving a
            // default order.
            Assert.Throws<ArgumentException>(() => dgv.GetSortOrder("NoSuchColumn"));

            // Sorting needs a List underneath: an array inside a BindingSource and a BindingList
            // are both refused.
            dgv.Bind(Shipments("S1").ToArray());
            Assert.Throws<ArgumentException>(() => dgv.SortByColumn<Shipment>(0));
            dgv.DataSource = new BindingList<Shipment>(Shipments("S1"));
            Assert.Throws<ArgumentException>(() => dgv.SortByColumn<Shipment>(0));
        }
    }
}
