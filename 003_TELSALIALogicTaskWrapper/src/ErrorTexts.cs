namespace TELSALIA.Logic.TaskWrapper.ErrorTexts
{
    /// <summary>
    /// The engine's text for a result code, in English and in the language the engine is set to.
    /// </summary>
    public class ErrorTextsResult
    {
        public string English { get; set; }

        public string Localized { get; set; }
    }
}
