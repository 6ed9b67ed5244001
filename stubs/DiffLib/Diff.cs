// Stands in for DiffLib's Diff, DiffSection, DiffElement, Option and DiffOperation; DiffPlex finds the sections.
using System.Collections.Generic;
using System.Linq;
using DiffLib.Alignment;
using DiffPlex;

namespace DiffLib
{
    public enum DiffOperation
    {
        Match,
        Insert,
        Delete,
        Replace,
        Modify
    }

    // Reading Value where the side has no element throws, as DiffLib's Option does.
    public struct Option<T>
    {
        private readonly T value;

        public Option(T value)
        {
            this.value = value;
            HasValue = true;
        }

        public bool HasValue { get; }
        public T Value => HasValue ? value : throw new System.InvalidOperationException("Option has no value");
    }

    public struct DiffSection
    {
        public DiffSection(bool isMatch, int lengthInCollection1, int lengthInCollection2)
        {
            IsMatch = isMatch;
            LengthInCollection1 = lengthInCollection1;
            LengthInCollection2 = lengthInCollection2;
        }

        public bool IsMatch { get; }
        public int LengthInCollection1 { get; }
        public int LengthInCollection2 { get; }
    }

    public class DiffElement<T>
    {
        public DiffElement(Option<T> elementFromCollection1, Option<T> elementFromCollection2, DiffOperation operation)
        {
            ElementFromCollection1 = elementFromCollection1;
            ElementFromCollection2 = elementFromCollection2;
            Operation = operation;
        }

        public Option<T> ElementFromCollection1 { get; }
        public Option<T> ElementFromCollection2 { get; }
        public DiffOperation Operation { get; }
    }

    public static class Diff
    {
        // Runs of equal elements and the differing runs between them, from DiffPlex's blocks.
        public static IEnumerable<DiffSection> CalculateSections(IList<string> collection1, IList<string> collection2)
        {
            var result = Differ.Instance.CreateDiffs(Join(collection1), Join(collection2), false, false, new LineListChunker());
            var sections = new List<DiffSection>();
            var index1 = 0;
            foreach (var block in result.DiffBlocks)
            {
                if (block.DeleteStartA > index1)
                {
                    sections.Add(new DiffSection(true, block.DeleteStartA - index1, block.DeleteStartA - index1));
                }
                sections.Add(new DiffSection(false, block.DeleteCountA, block.InsertCountB));
                index1 = block.DeleteStartA + block.DeleteCountA;
            }
            if (collection1.Count > index1)
            {
                sections.Add(new DiffSection(true, collection1.Count - index1, collection1.Count - index1));
            }
            return sections;
        }

        public static IEnumerable<DiffElement<string>> AlignElements(IList<string> collection1, IList<string> collection2, IEnumerable<DiffSection> diffSections, StringSimilarityDiffElementAligner aligner)
        {
            var elements = new List<DiffElement<string>>();
            int index1 = 0, index2 = 0;
            foreach (var section in diffSections)
            {
                if (section.IsMatch)
                {
                    for (var i = 0; i < section.LengthInCollection1; i++)
                    {
                        elements.Add(new DiffElement<string>(new Option<string>(collection1[index1 + i]), new Option<string>(collection2[index2 + i]), DiffOperation.Match));
                    }
                }
                else
                {
                    elements.AddRange(aligner.Align(collection1, index1, section.LengthInCollection1, collection2, index2, section.LengthInCollection2));
                }
                index1 += section.LengthInCollection1;
                index2 += section.LengthInCollection2;
            }
            return elements;
        }

        // Each line ends in '\n', so an empty line still makes a piece; the lines hold no '\n'.
        private static string Join(IList<string> lines) => string.Concat(lines.Select(line => line + "\n"));

        private class LineListChunker : IChunker
        {
            public IReadOnlyList<string> Chunk(string text) => text.Split('\n')[..^1];
        }
    }
}
