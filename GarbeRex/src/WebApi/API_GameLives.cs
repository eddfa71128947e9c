using System;
using System.Threading.Tasks;
using DataModel.ResponseModel;

namespace GarbeRex.WebApi
{
    /// <summary>
    /// 游戏直播列表
    /// </summary>
    public class API_GameLives : ApiBase
    {
        private static readonly API_GameLives _instance = new API_GameLives();

        public static API_GameLives Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Page (from 1) of the live rooms of the game; every game's when gameId is empty.
        /// </summary>
        public Task<LiveList> GetLiveList(string gameId, int page, int count)
        {
            var url = String.Format("http://api.stream.example/live/list?gameId={0}&page={1}&count={2}", Uri.EscapeDataString(gameId ?? ""), page, count);
            return Get<Res_LiveList, LiveList>(url, response => response.Data);
        }
    }
}
