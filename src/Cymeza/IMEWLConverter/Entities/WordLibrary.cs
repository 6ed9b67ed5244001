// Own code missing from the first commit: one entry of an imported word library, as ConfigManager.Convert reads it (GAPS §2).
namespace Cymeza.IMEWLConverter.Entities
{
    public class WordLibrary
    {
        public string Word { get; set; }
        /// <summary>
        /// The pinyin of each character of Word.
        /// </summary>
        public string[] PinYin { get; set; }
    }
}
