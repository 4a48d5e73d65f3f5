/*
 * Sorts items in natural order. Each item's path goes through GetEntryPath and
 * CrossPlatform.Purename, the result is split into alternating runs of digits and non-digits, and
 * the runs are compared pairwise. Digit runs compare by value and other runs by string comparison;
 * when all shared runs tie, the name with fewer runs sorts first. The sort runs again on every
 * GetEnumerator call, over a full copy, before the first item is yielded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public abstract class NameEntryEnumerator<T> : IEnumerable<T>
    {
        protected abstract string GetEntryPath(T param);
        IEnumerable<T> original;
        
        string numbers = "0123456789";
        public NameEntryEnumerator(IEnumerable<T> original)
        {
            this.original = original;
        }

        public IEnumerator<T> GetEnumerator()
        {
            List<NameInfo> infos = new List<NameInfo>();
            foreach (var item in original)
            {
                infos.Add(BreakDownName(item));
            }
            // Example: "take2" and "take10" split into [take, 2] and [take, 10]; the text runs
            // tie, then 2 sorts before 10 by value. List.Sort is not stable, so names that compare
            // equal can come out in any order.
            infos.Sort((c1, c2) =>
            {
                for (int i = 0; i < Mathf.Min(c1.elements.Count, c2.elements.Count); i++)
                {
                    int ev = 0;
                    if (c1.elements[i].isNumber && c2.elements[i].isNumber)
                    {
                        ev = CompareDigitRuns(c1.elements[i].value, c2.elements[i].value);
                    }
                    else
                    {
                        // Text pairs, and digit-versus-text pairs, use string.CompareTo, which is
                        // culture-sensitive.
                        ev = c1.elements[i].value.CompareTo(c2.elements[i].value);
                    }
                    
                    if (ev != 0)
                    {
                        return ev;
                    }
                }

                // All shared elements are equal, so fewer elements sort first; an empty name sorts
                // before any other.
                return c1.elements.Count.CompareTo(c2.elements.Count);
            });
            foreach (var item in infos)
            {
                yield return item.original;
            }
        }
        

        struct NameElementInfo
        {
            public bool isNumber;
            public string value;
            public int NumericalValue
            {
                get
                {
                    if (!isNumber)
                    {
                        return 0;
                    }

                    // Returns 0 for text elements; a digit run beyond int range makes int.Parse
                    // throw.
                    return int.Parse(value);
                }
            }
            public int startIndex;
            public int endIndex;
            
            
        }
        struct NameInfo
        {
            public T original;
            public string pure;
            public List<NameElementInfo> elements;

        }
        
        /// <summary>
        /// Compares digit strings by value without parsing, so runs of any length work: leading
        /// zeros are dropped, a longer remainder is larger, and equal lengths compare ordinally.
        /// For example, "007" and "7" tie, and "09" sorts before "10".
        /// </summary>
        private static int CompareDigitRuns(string a, string b)
        {
            string ta = a.TrimStart('0');
            string tb = b.TrimStart('0');
            if (ta.Length != tb.Length)
            {
                return ta.Length.CompareTo(tb.Length);
            }
            return string.CompareOrdinal(ta, tb);
        }

        private NameInfo BreakDownName(T fileinfo)
        {
            NameInfo info;
            info = new NameInfo();
            info.original = fileinfo;
            info.pure = CrossPlatform.Purename(GetEntryPath(fileinfo));
            info.elements = new List<NameElementInfo>();
            int start = 0;
            // The next element starts just after the previous one's endIndex; for example,
            // "rec_12b" gives rec_, 12 and b.
            while (start < info.pure.Length)
            {
                var element = GetElement(info,start);
                info.elements.Add(element);
                start = element.endIndex + 1;
            }

            return info;

        }

        NameElementInfo GetElement(NameInfo info, int startIndex)
        {
            
            NameElementInfo element;
            element = new NameElementInfo();
            element.startIndex = startIndex;
            // Only ASCII 0 to 9 count as digits.
            element.isNumber = numbers.IndexOf(info.pure[startIndex]) >= 0;
            element.endIndex = -1;
            // Collects the longest run of the same kind as the first character; that character
            // always matches its own kind, so value is never empty.
            for (int i = startIndex; i < info.pure.Length; i++)
            {
                if (element.isNumber)
                {
                    if (numbers.IndexOf(info.pure[i]) >= 0)
                    {
                        element.value += info.pure[i];
                        element.endIndex = i;
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    if (numbers.IndexOf(info.pure[i]) == -1)
                    {
                        element.value += info.pure[i];
                        element.endIndex = i;
                    }
                    else
                    {
                        break;
                    }
                }

            }

            if (element.endIndex == -1)
            {
                element.endIndex = info.pure.Length-1;
            }
            return element;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
