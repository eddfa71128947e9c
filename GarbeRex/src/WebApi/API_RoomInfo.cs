/*
 * One shared client that gets a room's details by roomId and sid from the room-info endpoint,
 * passing ApiBase.Get a selector that takes the response's Data.
 */
using System;
using System.Threading.Tasks;
using DataModel;
using DataModel.ResponseModel;

namespace GarbeRex.WebApi
{
    /// <summary>
    /// 房间信息
    /// </summary>
    public class API_RoomInfo : ApiBase
    {
        private static readonly API_RoomInfo _instance = new API_RoomInfo();

        public static API_RoomInfo Instance
        {
            get { return _instance; }
        }

        public Task<RoomDetailInfo> GetRoomInfo(string roomId, string sid)
        {
            // Null ids become empty strings and both are escaped, so a value such as "a&b" cannot
            // add its own query parameter.
            var url = String.Format("http://api.stream.example/room/info?roomId={0}&sid={1}", Uri.EscapeDataString(roomId ?? ""), Uri.EscapeDataString(sid ?? ""));
            return Get<Res_RoomInfo, RoomDetailInfo>(url, response => response.Data);
        }
    }
}
