using System.Collections.Generic;
using System.IO;
using System.Text;
using Cymeza.IMEWLConverter.Entities;
using Cymeza.IMEWLConverter.Helpers;

namespace Cymeza.IMEWLConverter.IME
{
    /// <summary>The Sogou .scel word library reader.</summary>
    public class SougouPinyinScel
    {
        /// <summary>
        /// Reads a .scel file: at 0x120 the number of word groups; at 0x1540 the pinyin table (an
        /// Int32 count, then per pinyin its Int16 number, Int16 byte length and UTF-16LE text); from
        /// 0x2628 the groups (Int16 word count, Int16 byte length of the pinyin numbers, the numbers,
        /// then per word its Int16 byte length, UTF-16LE text, Int16 length of extra data (the
        /// frequency and flags) and that data). The name, type, description and sample strings at
        /// 0x130-0x1540 are not needed. Offsets are absolute, so the stream's position does not matter.
        /// </summary>
        public List<WordLibrary> Import(Stream stream)
        {
            var list = new List<WordLibrary>();
            stream.Position = 0x120;
            var groupCount = BinFileHelper.ReadInt32(stream);
            stream.Position = 0x1540;
            var pyCount = BinFileHelper.ReadInt32(stream);
            var pyTable = new Dictionary<int, string>();
            for (var i = 0; i < pyCount; i++)
            {
                var index = BinFileHelper.ReadInt16(stream);
                var length = BinFileHelper.ReadInt16(stream);
                pyTable[index] = Encoding.Unicode.GetString(BinFileHelper.ReadArray(stream, length));
            }
            stream.Position = 0x2628;
            for (var g = 0; g < groupCount; g++)
            {
                var same = BinFileHelper.ReadInt16(stream);
                var pinyin = new string[BinFileHelper.ReadInt16(stream) / 2];
                for (var i = 0; i < pinyin.Length; i++)
                {
                    pinyin[i] = pyTable[BinFileHelper.ReadInt16(stream)];
                }
                for (var i = 0; i < same; i++)
                {
                    var word = Encoding.Unicode.GetString(BinFileHelper.ReadArray(stream, BinFileHelper.ReadInt16(stream)));
                    BinFileHelper.ReadArray(stream, BinFileHelper.ReadInt16(stream));
                    list.Add(new WordLibrary { Word = word, PinYin = pinyin });
                }
            }
            return list;
        }
    }
}
