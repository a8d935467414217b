// Stand-in for FreshMvvm's PageModelCoreMethods (the real library is not available here).
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    /// <summary>
    /// Pushes and pops on the Navigation of the page the owning page model is bound to.
    /// </summary>
    public class PageModelCoreMethods : IPageModelCoreMethods
    {
        readonly Page _currentPage;

        public PageModelCoreMethods(Page currentPage)
        {
            _currentPage = currentPage;
        }

        public Task PushPageModel<T>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel
        {
            var page = FreshPageModelResolver.ResolvePageModel<T>(data);
            if (modal)
                return _currentPage.Navigation.PushModalAsync(page, animate);

            return _currentPage.Navigation.PushAsync(page, animate);
        }

        public Task PushPageModel<T>(bool animate = true) where T : FreshBasePageModel
        {
            return PushPageModel<T>(null, false, animate);
        }

        public Task PopPageModel(bool modal = false, bool animate = true)
        {
            if (modal)
                return _currentPage.Navigation.PopModalAsync(animate);

            return _currentPage.Navigation.PopAsync(animate);
        }
    }
}
