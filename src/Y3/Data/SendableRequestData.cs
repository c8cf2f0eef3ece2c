/*
 * Adds the available quantity to a sendable activity request.
 */
namespace Y3.Data
{
    public class SendableRequestData : BaseMyActivityRequestData
    {
        public int quantity;
    }
}
