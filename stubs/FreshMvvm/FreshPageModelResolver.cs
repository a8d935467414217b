// Stand-in for FreshMvvm's FreshPageModelResolver (the real library is not available here).
using System;
using Xamarin.Forms;

namespace FreshMvvm
{
    /// <summary>
    /// Creates a page model and its page. The page is found by name in the page model's assembly:
    /// Namespace.XxxPageModel pairs with Namespace.XxxPage.
    /// </summary>
    public static class FreshPageModelResolver
    {
        public static Page ResolvePageModel<T>() where T : FreshBasePageModel
        {
            return ResolvePageModel<T>(null);
        }

        public static Page ResolvePageModel<T>(object initData) where T : FreshBasePageModel
        {
            var pageModelType = typeof(T);
            var pageModel = (T)Activator.CreateInstance(pageModelType);

            var pageName = pageModelType.FullName;
            if (pageName.EndsWith("PageModel", StringComparison.Ordinal))
                pageName = pageName.Substring(0, pageName.Length - "Model".Length);

            var pageType = pageModelType.Assembly.GetType(pageName);
            if (pageType == null)
                throw new InvalidOperationException("No page " + pageName + " for page model " + pageModelType.FullName);

            var page = (Page)Activator.CreateInstance(pageType);

            pageModel.CurrentPage = page;
            pageModel.CoreMethods = new PageModelCoreMethods(page);
            pageModel.WirePageEvents(page);

            // Init runs before the BindingContext is set: pages that build parts of themselves in
            // OnBindingContextChanged read what Init set.
            pageModel.Init(initData);
            page.BindingContext = pageModel;

            return page;
        }
    }
}
