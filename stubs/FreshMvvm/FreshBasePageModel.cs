// Stand-in for FreshMvvm's FreshBasePageModel (the real library is not available here).
// Only the members the app's page models use.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace FreshMvvm
{
    /// <summary>
    /// Base of every page model. FreshPageModelResolver creates it with its page, sets CurrentPage
    /// and CoreMethods, calls Init and then makes it the page's BindingContext.
    /// </summary>
    public abstract class FreshBasePageModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The page this page model is bound to.
        /// </summary>
        public Page CurrentPage { get; set; }

        /// <summary>
        /// Navigation from this page model: push and pop on CurrentPage's Navigation.
        /// </summary>
        public IPageModelCoreMethods CoreMethods { get; set; }

        /// <summary>
        /// Receives the data the page model was resolved or pushed with (null when none). Runs
        /// before the page's BindingContext is set.
        /// </summary>
        public virtual void Init(object initData)
        {
        }

        /// <summary>
        /// Runs each time the page appears.
        /// </summary>
        protected virtual void ViewIsAppearing(object sender, EventArgs e)
        {
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        internal void WirePageEvents(Page page)
        {
            page.Appearing += ViewIsAppearing;
        }
    }
}
