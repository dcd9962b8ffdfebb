namespace Lanrotec.Box.Portal.portal.controls
{
    using System;
    using Lanrotec.Box.Data.Service;
    using Lanrotec.Box.Core;
    using Lanrotec.Box.Portal.Services;
    using Lanrotec.Box.Data;

    public partial class SearchContent : ControlBase
    {
        protected virtual string PageFlag
        {
            get
            {
                return "/search.aspx/";
            }
        }

        public virtual string SearchKey
        {
            get
            {
                return (Request["key"] ?? string.Empty).Trim();
            }
        }

        public virtual int ShareCount {get;set;}

        public virtual int PageIndex
        {
            get
            {
                string uid = PageBase.GetArg(PageFlag, 0);
                if (string.IsNullOrEmpty(uid))
                    return 1;

                int index = 1;
                int.TryParse(uid, out index);
                return Math.Max(index, 1);
            }
        }

        private int _pageSize = 40;

        public virtual int PageSize
        {
            get
            {
                return _pageSize;
            }
            set
            {
                _pageSize = value;
            }
        }

        public virtual int PageCount
        {
            get
            {
                return (int)Math.Ceiling(ShareCount / (decimal)PageSize);
            }
        }

        public virtual string PreviousPageUrl
        {
            get
            {
                int index = PageIndex;
                if (index == 1)
                {
                    return null;
                }

                string key = SearchKey;
                return ResolveClientUrl(ExString.format("~/search.aspx/{0}{1}", index - 1, string.IsNullOrEmpty(key) ? "" : "?key=" + Server.UrlEncode(key)));
            }
        }

        public virtual string NextPageUrl
        {
            get
            {
                int index = PageIndex;
                if (index >= PageCount)
                {
                    return null;
                }

                string key = SearchKey;
                return ResolveClientUrl(ExString.format("~/search.aspx/{0}{1}", index + 1, string.IsNullOrEmpty(key) ? "" : "?key=" + Server.UrlEncode(key)));
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
