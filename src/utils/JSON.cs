namespace utils
{
    /// <summary>
    /// Entry point of the JSON parser; the same as JSONNode.Parse.
    /// </summary>
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }
}
