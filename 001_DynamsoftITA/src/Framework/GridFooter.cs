/*
 * Keeps paging state for a grid: a zero-based page index, a page size, and the record total from
 * which the page count is derived. Callers set the total after construction, and the page count
 * only changes when SetTotalRecords runs. The parameterless constructor uses int.MaxValue as the
 * page size, so any non-zero total up to that size yields exactly one page.
 */
using System;

namespace Dynamsoft.ITA.Framework
{
	public class GridFooter
	{
		private long totalRecords;
        private int totalPages;
        private int pageIndex;
        private int pageSize;
        /// <summary>
        /// Defaults to true and changes only through SetIsPageAndRecordsVisible.
        /// </summary>
        private bool isPageAndRecordsVisible= true;

        public GridFooter()
        {
            this.pageIndex = 0;
            this.pageSize = int.MaxValue;
            this.totalRecords = 0;
            this.totalPages = 0;
        }

        public GridFooter(int pageIndex, int pageSize)
        {
            this.pageIndex = pageIndex;
            this.pageSize = pageSize;
            this.totalRecords = 0;
            this.totalPages = 0;
        }

        public void SetTotalRecords(long totalRecords)
        {
            AssertHelper.AssertTrue(pageSize <= 0, "page size cannot be less than zero.");
            this.totalRecords = totalRecords;
            // Ceiling division: 25 records with page size 10 give 2 + 1 = 3 pages, 20 records give
            // 2 + 0 = 2, and zero records give zero pages.
            totalPages = Convert.ToInt32(totalRecords / pageSize + (totalRecords % pageSize == 0 ? 0 : 1));
        }

        public void SetTotalRecords(int totalRecords)
        {
            AssertHelper.AssertTrue(pageSize <= 0, "page size cannot be less than zero.");
            this.totalRecords = totalRecords;
            totalPages = Convert.ToInt32(totalRecords / pageSize + (totalRecords % pageSize == 0 ? 0 : 1));
        }

        public int GetDisplayPageIndex()
        {
            // Converts the zero-based index to the one-based number shown to users, so index 0
            // displays as 1.
            return pageIndex + 1;
        }

        public int GetPageIndex()
        {
            return pageIndex;
        }

        public int GetPageSize()
        {
            AssertHelper.Assert(pageSize > 0, "pageSize cannot be less than zero.");
            return pageSize;
        }

        public long GetTotalRecords()
        {
            return totalRecords;
        }

        public int GetTotalPages()
        {
            return totalPages;
        }

        public bool GetIsPageAndRecordsVisible()
        {
            return isPageAndRecordsVisible;
        }
        public void SetIsPageAndRecordsVisible(bool IsPageAndRecordsVisible)
        {
            this.isPageAndRecordsVisible = IsPageAndRecordsVisible;
        }
	}
}
