/*
 * Adds a sheet id, a finish time and a challenger name to a sent request.
 */
namespace Y3.Data
{
    public class SendedRequestData : BaseMyActivityRequestData
    {
        public int user_activity_request_sheet_id;
        public int finished_at;
        public string challenger_name;
    }
}
