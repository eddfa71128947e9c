/*
 * An observable list that a XAML list control can grow on demand: each LoadMoreItemsAsync call
 * runs the delegate given to the constructor and returns its result as a WinRT async operation.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml.Data;

namespace DataModel
{
    /// <summary>
    /// 增量加载支持
    /// </summary>
    public class IncrementalCollection<T> : ObservableCollection<T>, ISupportIncrementalLoading
    {
        /// <summary>
        /// 是否支持增量加载
        /// </summary>
        public bool HasMoreItems { get { return _hasMoreItems; } set { _hasMoreItems = value; } }
        /// <summary>
        /// Starts true and is changed only through the setter, so code outside this class must set
        /// it false to stop further load requests.
        /// </summary>
        private bool _hasMoreItems = true;
        /// <summary>
        /// 加载数据操作
        /// </summary>
        private Func<Task<LoadMoreItemsResult>> _loadDataTask;

        /// <summary>
        /// 增量加载支持
        /// </summary>
        public IncrementalCollection(Func<Task<LoadMoreItemsResult>> loadDataTask)
        {
            this._loadDataTask = loadDataTask;
        }

        /// <summary>
        /// 加载下一页数据
        /// </summary>
        public IAsyncOperation<LoadMoreItemsResult> LoadMoreItemsAsync(uint count)
        {
            return AsyncInfo.Run(ct =>
            {
                return _loadDataTask();
            });
        }
    }
}
