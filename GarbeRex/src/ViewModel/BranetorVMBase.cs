/*
 * Base view model that pages notify on navigation; a fresh forward navigation (NavigationMode.New)
 * calls CleanDataModel, while other navigation modes keep the existing state.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Views;
using Windows.UI.Xaml.Navigation;
using GarbeRex.View;
using GarbeRex.WebApi;

namespace GarbeRex.ViewModel
{
    public abstract class BranetorVMBase : ViewModelBase
    {
        public virtual void OnNavigatedTo(NavigationEventArgs e)
        {
            if (e.NavigationMode == NavigationMode.New)
                CleanDataModel();
        }

        public virtual void OnNavigatedFrom(NavigationEventArgs e)
        { }

        /// <summary>
        /// 页面里的属性在新进页面进行重置，已保证进入页面时的状态是新的
        /// </summary>
        protected virtual void CleanDataModel()
        { }
    }
}
