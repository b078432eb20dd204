using System.Collections.Generic;

namespace Ixralia.Model.TO.Response
{
    /// <summary>Answer of a save, delete or other operation</summary>
    public class CommonResponse
    {
        /// <summary>Whether the operation succeeded</summary>
        public bool IsSuccess { get; set; }
        /// <summary>Number of rows the operation touched, where it counts them</summary>
        public int Count { get; set; }
    }

    /// <summary>One entity</summary>
    public class EntityResponse<T>
    {
        public T Entity { get; set; }
    }

    /// <summary>A list, with the full count where the list is paged</summary>
    public class ListResponse<T>
    {
        public List<T> List { get; set; } = new List<T>();
        public int TotalCount { get; set; }
    }

    /// <summary>One string value</summary>
    public class StringResponse
    {
        public string Value { get; set; }
    }
}
