/*
 * Four HTTP request methods as enum values; an unset Method defaults to GET, value zero.
 */
namespace Assets.WebServices
{
    public enum Method
    {
        GET,
        POST,
        PATCH,
        DELETE
    }
}
