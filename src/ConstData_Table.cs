public static class ConstData_Table
{
    /// <summary>
    /// Table index of each language's tables.
    /// </summary>
    public static class LanguageId
    {
        public const int Chinese = 0;
    }
}
