// Stand-in for FreshMvvm's IPageModelCoreMethods (the real library is not available here).
// Only the navigation calls the app's page models make.
using System.Threading.Tasks;

namespace FreshMvvm
{
    public interface IPageModelCoreMethods
    {
        /// <summary>
        /// Resolves T with <paramref name="data"/> as its init data and pushes its page.
        /// </summary>
        Task PushPageModel<T>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel;

        /// <summary>
        /// Resolves T without init data and pushes its page. A call with one bool argument comes
        /// here, not to the overload above.
        /// </summary>
        Task PushPageModel<T>(bool animate = true) where T : FreshBasePageModel;

        /// <summary>
        /// Pops the current page (a modal one when <paramref name="modal"/> is true).
        /// </summary>
        Task PopPageModel(bool modal = false, bool animate = true);
    }
}
