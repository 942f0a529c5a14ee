/*
 * Bundles what a grid needs to render: header definitions, row values, the sort column and a
 * paging footer. The footer is created once in the constructor and handed out by reference, so
 * callers such as NotificationPopulate configure it in place through GetFooter.
 */
using System.Collections;

namespace Dynamsoft.ITA.Framework
{
	public class GridInfo
    {
        /// <summary>
        /// Both lists stay null until their setters are called.
        /// </summary>
        private IList headerList;
        private IList valueList;
        private GridFooter footer;
        /// <summary>
        /// Stored as text; NotificationPopulate fills it with the integer column index converted to
        /// a string.
        /// </summary>
        private string sortColumnIndex;

        public GridInfo()
        {
            footer = new GridFooter();
        }

        public GridInfo(int currentIndex, int pageSize)
        {
            footer = new GridFooter(currentIndex, pageSize);
        }

        public string GetSortColumnIndex()
        {
            return sortColumnIndex;
        }

        public void SetSortColumnIndex(string sortColumnIndex)
        {
            this.sortColumnIndex = sortColumnIndex;
        }

        /// <summary>
        /// Fixed delimiter strings for packing several values into one cell;
        /// GetOneNotificationReceiver appends the big separator after every receiver entry.
        /// </summary>
        public static string GetBigSeparator()
        {
            return "%*#";
        }

        public static string GetSmallSeparator()
        {
            return "*%#";
        }

        public IList GetHeaderList()
        {
            return headerList;
        }

        public void SetHeaderList(IList headerList)
        {
            this.headerList = headerList;
        }

        public IList GetValueList()
        {
            return valueList;
        }

        public void SetValueList(IList valueList)
        {
            this.valueList = valueList;
        }

        public GridFooter GetFooter()
        {
            return footer;
        }
	}
}
