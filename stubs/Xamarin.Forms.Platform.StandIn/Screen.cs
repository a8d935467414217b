// Stand-in for what the Xamarin.Forms Android platform's renderers do when pages are shown and
// hidden: Appearing / Disappearing. Part of the stand-in platform; see StandInPlatform.cs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms.Platform.StandIn
{
    /// <summary>
    /// The pages in view: the top modal page, else MainPage, and inside it a NavigationPage's
    /// current page, a MasterDetailPage's master and detail, a tabbed page's current page.
    /// After each piece of main-thread work the pages that left view get Disappearing (innermost
    /// first) and those that came into view Appearing (outermost first), as after a phone's
    /// next drawing pass; a page in view is platform-enabled, which delivers its pending alerts.
    /// </summary>
    internal static class Screen
    {
        static List<Page> inView = new List<Page>();
        static Application shownApp;

        /// <summary>The page the user looks at (innermost of the top modal page or MainPage).</summary>
        public static Page CurrentPage
        {
            get
            {
                var page = Root(Application.Current);
                while (true)
                {
                    if (page is NavigationPage navigationPage)
                    {
                        page = navigationPage.CurrentPage;
                    }
                    else if (page is FlyoutPage flyoutPage)
                    {
                        page = flyoutPage.Detail;
                    }
                    else if (page is IPageContainer<Page> container)
                    {
                        page = container.CurrentPage;
                    }
                    else
                    {
                        return page;
                    }
                }
            }
        }

        public static void Refresh()
        {
            var app = Application.Current;
            if (app != shownApp)
            {
                // Another app took the screen: the old one's dialogs went with it.
                shownApp = app;
                Dialogs.Clear();
            }

            var now = new List<Page>();
            Collect(Root(app), now);

            foreach (var page in Enumerable.Reverse(inView).Where(p => !now.Contains(p)).ToList())
            {
                page.SendDisappearing();
                Print(page, "disappears");
            }
            var before = inView;
            inView = now;
            foreach (var page in now.Where(p => !before.Contains(p)))
            {
                page.IsPlatformEnabled = true;
                page.SendAppearing();
                Print(page, "appears");
            }
        }

        static Page Root(Application app)
        {
            if (app == null)
            {
                return null;
            }
            var modals = app.NavigationProxy.ModalStack;
            return modals.Count > 0 ? modals[modals.Count - 1] : app.MainPage;
        }

        static void Collect(Page page, List<Page> pages)
        {
            if (page == null || pages.Contains(page))
            {
                return;
            }
            pages.Add(page);
            if (page is NavigationPage navigationPage)
            {
                Collect(navigationPage.CurrentPage, pages);
            }
            else if (page is FlyoutPage flyoutPage)
            {
                Collect(flyoutPage.Flyout, pages);
                Collect(flyoutPage.Detail, pages);
            }
            else if (page is IPageContainer<Page> container)
            {
                Collect(container.CurrentPage, pages);
            }
        }

        // Containers (navigation, master-detail, tabs) are not printed, only the pages in them.
        static void Print(Page page, string what)
        {
            if (page is NavigationPage || page is FlyoutPage || page is IPageContainer<Page>)
            {
                return;
            }
            var title = string.IsNullOrEmpty(page.Title) ? "" : $" \"{page.Title}\"";
            Console.WriteLine($"[screen] {page.GetType().Name}{title} {what}");
        }
    }
}
