// Stands in for DiffLib's StringSimilarityDiffElementAligner: pairs similar lines of a differing run as Modify.
using System.Collections.Generic;
using System.Linq;
using DiffPlex;
using DiffPlex.Chunkers;

namespace DiffLib.Alignment
{
    public class StringSimilarityDiffElementAligner
    {
        private readonly double _modificationThreshold;

        public StringSimilarityDiffElementAligner(double modificationThreshold)
        {
            _modificationThreshold = modificationThreshold;
        }

        // The alignment with the greatest summed similarity; a pair below the threshold is a Delete and an Insert.
        internal IEnumerable<DiffElement<string>> Align(IList<string> collection1, int start1, int length1, IList<string> collection2, int start2, int length2)
        {
            var similarity = new double[length1, length2];
            var best = new double[length1 + 1, length2 + 1];
            for (var i = length1; i >= 0; i--)
            {
                for (var j = length2; j >= 0; j--)
                {
                    var score = 0.0;
                    if (i < length1)
                    {
                        score = best[i + 1, j];
                    }
                    if (j < length2 && best[i, j + 1] > score)
                    {
                        score = best[i, j + 1];
                    }
                    if (i < length1 && j < length2)
                    {
                        similarity[i, j] = Similarity(collection1[start1 + i], collection2[start2 + j]);
                        if (similarity[i, j] >= _modificationThreshold && similarity[i, j] + best[i + 1, j + 1] > score)
                        {
                            score = similarity[i, j] + best[i + 1, j + 1];
                        }
                    }
                    best[i, j] = score;
                }
            }

            var elements = new List<DiffElement<string>>();
            int x = 0, y = 0;
            while (x < length1 || y < length2)
            {
                if (x < length1 && y < length2 && similarity[x, y] >= _modificationThreshold && best[x, y] == similarity[x, y] + best[x + 1, y + 1])
                {
                    elements.Add(new DiffElement<string>(new Option<string>(collection1[start1 + x]), new Option<string>(collection2[start2 + y]), DiffOperation.Modify));
                    x++;
                    y++;
                }
                else if (x < length1 && best[x, y] == best[x + 1, y])
                {
                    elements.Add(new DiffElement<string>(new Option<string>(collection1[start1 + x]), new Option<string>(), DiffOperation.Delete));
                    x++;
                }
                else
                {
                    elements.Add(new DiffElement<string>(new Option<string>(), new Option<string>(collection2[start2 + y]), DiffOperation.Insert));
                    y++;
                }
            }
            return elements;
        }

        // Twice the characters the two strings share in order, over their total length.
        private static double Similarity(string element1, string element2)
        {
            if (element1.Length + element2.Length == 0)
            {
                return 1.0;
            }
            var result = Differ.Instance.CreateDiffs(element1, element2, false, false, CharacterChunker.Instance);
            var differing = result.DiffBlocks.Sum(block => block.DeleteCountA);
            return 2.0 * (element1.Length - differing) / (element1.Length + element2.Length);
        }
    }
}
