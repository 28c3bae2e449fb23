/*
 * Provides small helpers for a Windows Forms app: control extensions that pause redrawing, bind
 * controls to object properties, fill list controls from enum members and sort a grid bound to a
 * typed list. EnumHelper builds the Name/Value pairs those list controls display, and NameAndValue
 * is the item type behind their "Name" and "Value" member strings. Encryption derives a TripleDES
 * key and IV from one string and round-trips text through Base64. General routes exceptions either
 * to its static controller or to a user message plus a log entry, and builds joined or random
 * strings.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Helpers
{
    public static class ControlExtensions
    {
        /// <summary>
        /// Windows message that turns a window's repainting off (wParam false) or back on (wParam
        /// true).
        /// </summary>
        const int WM_SETREDRAW = 0x0b;
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int wMsg, bool wParam, int lParam);

        public static void SuspendDrawing(this Control parent)
        {
            // Reading Handle creates the window handle if it does not exist yet. Changes made
            // after this call are not painted until ResumeDrawing runs.
            SendMessage(parent.Handle, WM_SETREDRAW, false, 0);
        }

        public static void ResumeDrawing(this Control parent)
        {
            SendMessage(parent.Handle, WM_SETREDRAW, true, 0);
            // Redraw is only re-enabled by the message, so Refresh forces one repaint to show
            // everything changed while drawing was suspended.
            parent.Refresh();
        }

        public static void InitFromEnum(this ListControl list, Type enumType)
        {
            // DataSource is assigned first; "Value" and "Name" then name properties of the
            // NameAndValue items in that list.
            list.DataSource = EnumHelper.GetDescriptionsAndValues(enumType);
            list.ValueMember = "Value";
            list.DisplayMember = "Name";
        }

        public static void InitFromEnumAndBind(this ListControl list, Type enumType, object dataSource, string dataMember)
        {
            InitFromEnum(list, enumType);

            // Binds SelectedValue, so the item list must already be in place for the bound value
            // to select an entry.
            list.DataBindings.Add("SelectedValue", dataSource, dataMember, false, DataSourceUpdateMode.OnPropertyChanged);
        }

        public static void Bind(this TextBox tb, object dataSource, string dataMember)
        {
            tb.DataBindings.Add("Text", dataSource, dataMember, false, DataSourceUpdateMode.OnPropertyChanged);
        }

        public static void Bind(this CheckBox cb, object dataSource, string dataMember)
        {
            cb.DataBindings.Add("Checked", dataSource, dataMember, false, DataSourceUpdateMode.OnPropertyChanged);
        }

        /// <summary>
        /// This method binds a DataGridView control to a list of objects and sets AutoGenerateColumns to false
        /// </summary>
        /// <param name="dataMember">the property on the pased in dataSource the bind to</param>
        /// <param name="dataSource">The object(s) this control is to bind to. For most objects the data member can be null.</param>
        /// <param name="dgv">The <see cref="DataGridView"/> control to bind objects to.</param>
        public static void Bind(this DataGridView dgv, object dataSource, string dataMember = null)
        {
            // Wrapping the data in a BindingSource means SortByColumn later finds the list through
            // the BindingSource branch.
            BindingSource bs = new BindingSource();
            bs.DataSource = dataSource;
            if (!string.IsNullOrEmpty(dataMember))
                bs.DataMember = dataMember;
            // Turned off so the grid shows only its predefined columns, each matched to data
            // through its DataPropertyName.
            dgv.AutoGenerateColumns = false;
            dgv.DataSource = bs;
        }

        public static void SetColumnValue(this DataGridView dgv, string columnName, object value)
        {
            foreach (DataGridViewRow r in dgv.Rows)
            {
                // Cells[columnName] throws if the grid has no column with that name.
                r.Cells[columnName].Value = value;
            }
        }

        public static SortOrder GetSortOrder(this DataGridView dgv, int columnIndex)
        {
            // Toggles and stores the header glyph: None or Descending becomes Ascending, Ascending
            // becomes Descending. Each call flips it, so the caller gets the new direction to sort
            // by.
            if (dgv.Columns[columnIndex].HeaderCell.SortGlyphDirection == SortOrder.None || dgv.Columns[columnIndex].HeaderCell.SortGlyphDirection == SortOrder.Descending)
            {
                dgv.Columns[columnIndex].HeaderCell.SortGlyphDirection = SortOrder.Ascending;
                return SortOrder.Ascending;
            }
            else
            {
                dgv.Columns[columnIndex].HeaderCell.SortGlyphDirection = SortOrder.Descending;
                return SortOrder.Descending;
            }
        }

        public static SortOrder GetSortOrder(this DataGridView dgv, string columnName)
        {
            DataGridViewColumn c = dgv.Columns[columnName];

            // The string indexer gives null for an unknown column, so the check turns that into an
            // ArgumentException naming the parameter.
            if (c == null)
                throw new ArgumentException($"Column [{columnName}] does not exist.", nameof(columnName));

            return dgv.GetSortOrder(c.Index);
        }

        public static void SortByColumn<TDataSourceListType>(this DataGridView dgv, int columnIndex)
        {
            List<TDataSourceListType> ListToSort;
            // The type must match List<T> exactly; a derived list type or any other collection
            // falls through to the exceptions.
            if (dgv.DataSource.GetType() == typeof(List<TDataSourceListType>))
            {
                ListToSort = (List<TDataSourceListType>)dgv.DataSource;
            }
            else if (dgv.DataSource.GetType() == typeof(BindingSource))
            {
                BindingSource bs = (BindingSource)dgv.DataSource;
                // A grid bound earlier by Bind(DataGridView) holds its list inside a
                // BindingSource, so this branch handles every sort after the first.
                if (bs.DataSource.GetType() == typeof(List<TDataSourceListType>))
                {
                    ListToSort = (List<TDataSourceListType>)bs.DataSource;
                }
                else
                {
                    throw new ArgumentException($"Unable to find a data source of type {typeof(List<TDataSourceListType>)}.");
                }
            }
            else
            {
                throw new ArgumentException($"Unable to find a data source of type {typeof(List<TDataSourceListType>)}.");
            }

            // The column's DataPropertyName must be a public property of TDataSourceListType,
            // because the sort reads it through reflection.
            string propertyName = dgv.Columns[columnIndex].DataPropertyName;

            // Calling this flips the stored glyph, so each click on the same column reverses the
            // order.
            SortOrder so = dgv.GetSortOrder(columnIndex);

            if (so == SortOrder.Ascending)
            {
                // Builds a new sorted list; the original list object is left in its old order and
                // only the grid gets the new one.
                ListToSort = ListToSort.OrderBy(x => typeof(TDataSourceListType).GetProperty(propertyName).GetValue(x, null)).ToList();
            }
            else
            {
                ListToSort = ListToSort.OrderByDescending(x => typeof(TDataSourceListType).GetProperty(propertyName).GetValue(x, null)).ToList();
            }

            dgv.Bind(ListToSort);
            // The direction is written to the header again after rebinding, so the header shows
            // the direction just used.
            dgv.Columns[columnIndex].HeaderCell.SortGlyphDirection = so;
        }

        /// <summary>
        /// This method binds a listcontrol control to a property on an object.
        /// </summary>
        public static void Bind(this ListControl list, object dataSource, string dataMember)
        {
            // Binds the control's Text, unlike the enum overloads, which bind SelectedValue.
            list.DataBindings.Add("Text", dataSource, dataMember, false, DataSourceUpdateMode.OnPropertyChanged);
        }

        /// <summary>
        /// This method binds a combobox control (a ListBox control) to an enum value property on an object.
        /// </summary>
        public static void Bind<T>(this ListControl list, object dataSource, string dataMember) where T : struct
        {
            // T's members become the items, so dataMember should name a property whose value is
            // one of T's values.
            list.DataSource = EnumHelper.GetDescriptionsAndValues(typeof(T));
            list.DisplayMember = "Name";
            list.ValueMember = "Value";
            list.DataBindings.Add("SelectedValue", dataSource, dataMember, false, DataSourceUpdateMode.OnPropertyChanged);
        }
    }

    class Encryption
    {
        /// <summary>
        /// Holds the key and IV set in the constructor; every EncryptData and DecryptData call
        /// builds a transform from them.
        /// </summary>
        private TripleDESCryptoServiceProvider TripleDes;

        public Encryption(string key)
        {
            TripleDes = new TripleDESCryptoServiceProvider();

            // The default TripleDES key is 192 bits, so 24 bytes are asked for; SHA1 gives 20, so
            // the last 4 key bytes stay zero.
            TripleDes.Key = this.TruncateHash(key, TripleDes.KeySize / 8);
            // The IV comes from the same hashing with a fixed input, so two instances built with
            // the same key string decrypt each other's output.
            TripleDes.IV = this.TruncateHash("", TripleDes.BlockSize / 8);
        }

        public string EncryptData(string plaintext)
        {
            // Convert the plaintext string to a byte array.
            byte[] plaintextBytes = System.Text.Encoding.Unicode.GetBytes(plaintext ?? "");

            // Create the stream.
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            // Create the encoder to write to the stream.
            CryptoStream encStream = new CryptoStream(ms, TripleDes.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write);

            // Use the crypto stream to write the byte array to the stream.
            encStream.Write(plaintextBytes, 0, plaintextBytes.Length);
            // Writes the padded last block; without it the final partial block never reaches the
            // MemoryStream.
            encStream.FlushFinalBlock();

            // Convert the encrypted stream to a printable string.
            return Convert.ToBase64String(ms.ToArray());
        }

        public string DecryptData(string encryptedtext)
        {
            // Convert the encrypted text string to a byte array.
            byte[] encryptedBytes = System.Convert.FromBase64String(encryptedtext);

            // Create the stream.
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            // Create the decoder to write to the stream.
            CryptoStream decStream = new CryptoStream(ms, TripleDes.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Write);

            // Use the crypto stream to write the byte array to the stream.
            decStream.Write(encryptedBytes, 0, encryptedBytes.Length);
            // Checks and removes the padding; a wrong key or altered data fails here with a
            // CryptographicException.
            decStream.FlushFinalBlock();

            // Convert the plaintext stream to a string.
            return System.Text.Encoding.Unicode.GetString(ms.ToArray());
        }

        /// <summary>
        /// Decrypt data - and return "" if an error is encountered.
        /// </summary>
        public string SafeDecryptData(string encryptedtext)
        {
            // Catches bad Base64 and padding failures alike, so a caller cannot tell a failure
            // from a plaintext that was empty.
            try
            {
                return this.DecryptData(encryptedtext);
            }
            catch (Exception)
            {
                return "";
            }
        }

        private byte[] TruncateHash(string key, int length)
        {
            SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();

            // Hash the key.
            byte[] keyBytes = System.Text.Encoding.Unicode.GetBytes(key);
            byte[] hash = sha1.ComputeHash(keyBytes);

            // Truncate or pad the hash.
            byte[] truncatedHash = new byte[length];
            // Zeroes the buffer so any bytes past the hash length are zero. For the 8-byte IV,
            // only the first 8 of the 20 hash bytes are copied.
            Array.Clear(truncatedHash, 0, length);
            System.Array.Copy(hash, truncatedHash, Math.Min(hash.Length, length));
            return truncatedHash;
        }
    }//TripleDES

    public static class EnumHelper
    {
        public static List<NameAndValue> GetNamesAndValues(Type enumType)
        {
            string[] names = Enum.GetNames(enumType);
            // Enum.GetNames and Enum.GetValues both order members by value, so index i refers to
            // the same member in both arrays.
            Array values = Enum.GetValues(enumType);

            List<NameAndValue> nameAndValueList = new List<NameAndValue>();
            for (var i = 0; i < names.Length; i++)
            {
                nameAndValueList.Add(new NameAndValue { Name = names[i], Value = values.GetValue(i) });
            }
            return nameAndValueList;
        }

        public static List<NameAndValue> GetDescriptionsAndValues(this Type enumType)
        {
            List<NameAndValue> nameAndValueList = new List<NameAndValue>();

            var fieldInfos = enumType.GetFields();
            foreach (var fi in fieldInfos)
            {
                // Enum member constants are literal fields; the non-literal instance field that
                // holds an enum's value is skipped here.
                if (fi.IsLiteral)
                {
                    object value = fi.GetValue(null);
                    string name = fi.Name;
                    DescriptionAttribute descrip = fi.GetCustomAttribute<DescriptionAttribute>();
                    // Members without a DescriptionAttribute show their field name.
                    if (descrip != null)
                        name = descrip.Description;

                    nameAndValueList.Add(new NameAndValue { Name = name, Value = value });
                }
            }

            return nameAndValueList;
        }
    }
    
    public class NameAndValue
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    class General
    {
        public static Accpac.Controller Accpac { get; set; }

        public static void ReportErrors(Exception ex)
        {
            StringBuilder msg = new StringBuilder();

            msg.AppendLine(ex.Message);

            // With no controller set, the user sees only the message, because the stack trace is
            // appended after the message box is shown; the log gets both.
            if (General.Accpac == null)
            {
                Progress.UIMessage(msg.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Warning);

                msg.AppendLine("Call Stack Follows:");
                msg.AppendLine(ex.ToString());

                Progress.LogMessage(msg.ToString(), TraceEventType.Error);
            }
            else
            {
                General.Accpac.ReportErrors(ex);
            }

        }

        public static string CollectionToString(IEnumerable<string> col, string Delimiter, string Prefix = "", string Suffix = "")
        {
            string Ret = null;

            foreach (string Item in col)
            {
                // The delimiter goes before every item but the first. For "a" and "b" with
                // delimiter "," and prefix "[" and suffix "]", the result is "[a],[b]". An empty
                // collection returns null, not an empty string.
                if (Ret != null) Ret += Delimiter;
                Ret += Prefix + Item + Suffix;
            }

            return Ret;
        }


        public static string RandomString(string AllowedCharacters, int Length)
        {
            if (AllowedCharacters == null || AllowedCharacters.Length == 0) throw new Exception("AllowedCharacters parameter cannot be an empty string");
            System.Random Rand = new Random();
            string Out = "";

            for (int i = 0; i < Length; i++)
            {
                // The upper bound of Next is exclusive, so Index runs from 0 to Length - 1. A
                // Length of zero or less skips the loop and returns "".
                int Index = Rand.Next(0, AllowedCharacters.Length);
                Out += AllowedCharacters.Substring(Index, 1);
            }

            return Out;
        }

    }
}
