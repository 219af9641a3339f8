namespace Advent.API.Models
{
    /// <summary>
    /// Outcome of one API call: the data on success, or the server's (or the client's) error type
    /// and message; never an exception for an HTTP error.
    /// </summary>
    public class Result<T>
    {
        public bool IsSuccess { get; private set; }
        public T Data { get; private set; }
        public string ErrorType { get; private set; }
        public string ErrorMessage { get; private set; }
        // Response headers the callers read (the purchase post's Location).
        public ResponseHeaders Headers { get; set; } = new ResponseHeaders();

        public static Result<T> Success(T data)
        {
            return new Result<T> { IsSuccess = true, Data = data };
        }

        public static Result<T> Failure(string type, string message)
        {
            return new Result<T> { IsSuccess = false, ErrorType = type, ErrorMessage = message };
        }
    }
}
