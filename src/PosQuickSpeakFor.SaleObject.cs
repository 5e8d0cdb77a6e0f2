/*
 * Declares a private nested class inside the partial PosQuickSpeakFor class that holds three
 * strings: a sale type, its type name and a grid style.
 */
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

using Regent.Common;
using Regent.Print;
using Regent.Report.Define;
using Regent.PosOne;
using Regent.LocalBusiness;
using System.Windows;
using Regent.Windows;

namespace Dorvitec.PosQuickSpeakFor
{
    public partial class PosQuickSpeakFor : AreaWorkBase
    {
        #region -- 变量定义 --

        /// <summary>
        /// A plain mutable holder with no logic. Each property reads and writes its own backing
        /// field directly, with no checks, so any string, including null, can be stored.
        /// </summary>
        private class SaleObject
        {
            public string SaleType
            {
                get { return _SaleType; }
                set { _SaleType = value; }
            }
            public string SaleTypeName
            {
                get { return _SaleTypeName; }
                set { _SaleTypeName = value; }
            }
            public string GridStyle
            {
                get { return _GridStyle; }
                set { _GridStyle = value; }
            }

            /// <summary>
            /// Backing fields start as empty strings, so a new object returns empty text rather
            /// than null until a setter assigns another value.
            /// </summary>
            private string _SaleType = "";
            private string _SaleTypeName = "";
            private string _GridStyle = "";
        }

        #endregion
    }
}
