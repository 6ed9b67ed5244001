// Own code missing from the first commit: the Sogou .scel word library reader (GAPS §2). Only the member
// ConfigManager.Convert uses; the reading itself comes with the .scel import issue.
using System.Collections.Generic;
using System.IO;
using Cymeza.IMEWLConverter.Entities;

namespace Cymeza.IMEWLConverter.IME
{
    public class SougouPinyinScel
    {
        public List<WordLibrary> Import(Stream stream)
        {
            return new List<WordLibrary>();
        }
    }
}
