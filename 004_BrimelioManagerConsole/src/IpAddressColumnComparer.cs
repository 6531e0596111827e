using System.Collections;
using System.Net;
using System.Windows.Forms;
using Brimelio.Controls;

namespace Brimelio.Manager.Console
{
    /// <summary>
    /// Sorts list rows by a column holding IP addresses, byte by byte (so 10.0.0.9 comes before
    /// 10.0.0.10); rows whose addresses are equal are ordered by a second column. Text that is no
    /// address sorts before any address.
    /// </summary>
    public class IpAddressColumnComparer : IComparer
    {
        private readonly OLVColumn column, column2;
        private readonly SortOrder order, order2;

        public IpAddressColumnComparer(OLVColumn column, SortOrder order, OLVColumn column2, SortOrder order2)
        {
            this.column = column; this.order = order; this.column2 = column2; this.order2 = order2;
        }

        public int Compare(object x, object y)
        {
            object a = (x as OLVListItem)?.RowObject, b = (y as OLVListItem)?.RowObject;
            int c = CompareAddresses(column.GetStringValue(a), column.GetStringValue(b));
            if (order == SortOrder.Descending) c = -c;
            return c != 0 || column2 == null || column2 == column ? c : ModelObjectComparer.CompareBy(column2, order2, a, b);
        }

        private static int CompareAddresses(string a, string b)
        {
            bool okA = IPAddress.TryParse(a ?? "", out IPAddress ipA), okB = IPAddress.TryParse(b ?? "", out IPAddress ipB);
            if (!okA || !okB) return okA == okB ? string.CompareOrdinal(a, b) : (okA ? 1 : -1);
            byte[] x = ipA.GetAddressBytes(), y = ipB.GetAddressBytes();
            if (x.Length != y.Length) return x.Length.CompareTo(y.Length);
            for (int i = 0; i < x.Length; i++)
                if (x[i] != y[i]) return x[i].CompareTo(y[i]);
            return 0;
        }
    }
}
