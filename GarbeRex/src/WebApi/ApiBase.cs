using System;
using System.Threading.Tasks;
using CylaLor;
using DataModel.ResponseModel;
using GarbeRex.Exceptions;

namespace GarbeRex.WebApi
{
    /// <summary>
    /// A GET to the service through HttpRequest, read with JsonHelper. A failed request, an
    /// unreadable answer or a code other than 0 faults the task with an ApiException.
    /// </summary>
    public abstract class ApiBase
    {
        protected static Task<TData> Get<TResponse, TData>(string url, Func<TResponse, TData> data) where TResponse : ResponseModelBase
        {
            var result = new TaskCompletionSource<TData>();
            var request = new HttpRequest(url, (sender, args) =>
            {
                // Only an answer that arrived has an entity; a failure carries just its message.
                if (args.ResponseEntity == null)
                {
                    result.SetException(new ApiException(args.Message));
                    return;
                }
                var response = JsonHelper.Deserialize<TResponse>(args.ResponseEntity);
                if (response == null)
                {
                    result.SetException(new ApiException("数据解析失败，请稍后重试"));
                }
                else if (response.Code != 0)
                {
                    result.SetException(new ApiException(response.Message));
                }
                else
                {
                    result.SetResult(data(response));
                }
            }, true);
            request.Get();
            return result.Task;
        }
    }
}
