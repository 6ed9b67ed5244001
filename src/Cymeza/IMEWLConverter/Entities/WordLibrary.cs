namespace Cymeza.IMEWLConverter.Entities
{
    /// <summary>One entry of an imported word library.</summary>
    public class WordLibrary
    {
        public string Word { get; set; }
        /// <summary>
        /// The pinyin of each character of Word.
        /// </summary>
        public string[] PinYin { get; set; }
    }
}
