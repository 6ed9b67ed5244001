/*
 * Keeps a process-wide, newest-first log of committed words and key presses, and rebuilds recent
 * committed text from it. Add inserts at the front after filtering out commands and, optionally,
 * symbols. Length and Get look only at committed-word entries. Concat replays the most recent
 * entries of any kind, applying backspaces, to produce candidate endings of the typed text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata;
using Android.Util;

namespace VelmeRix.Maui.Common
{
    public class HistoryInput
    {
        /// <summary>
        /// Index 0 is the most recent entry; Add keeps the count at no more than 31.
        /// </summary>
        private static List<HistoryInputModel> _inputHistory = new List<HistoryInputModel>(30);
        /// <summary>
        /// Returns the live list, so callers see, and can change, the shared history.
        /// </summary>
        public static List<HistoryInputModel> GetAll()
        {
            return _inputHistory;
        }

        public static void Clear()
        {
            _inputHistory.Clear();
        }
        /// <summary>
        /// 上屏文字的长度
        /// </summary>
        public static int Length
        {
            get
            {
                return _inputHistory.Count(item => item.Operation == UserOperation.PUSH_WORD);
            }
        }


        /// <summary>
        /// 长度为完整串的截取长度
        /// 只计算最近上屏的文字
        /// </summary>
        /// <returns></returns>
        public static List<string>? Concat(int length, bool useFixContent = true)
        {
            // For each n from 1 to length, replays the n newest entries from oldest to newest. A
            // committed word appends its text, and a key press with KeyCode -5 removes the last
            // character. Empty and repeated results are dropped, so history ["c", "ab"] (newest
            // first) with length 2 gives ["c", "abc"].
            if (length == 0)
                return null;
            if (_inputHistory.Count == 0)
            {
                return null;
            }

            // length is capped by the number of entries of every kind, not just committed words.
            if (length > _inputHistory.Count)
            {
                length = _inputHistory.Count;
            }
            List<string> lst = new List<string>();

            try
            {
                for (int count = 1; count <= length; count++)
                {
                    string v = string.Empty;
                    int haveBackCount = 0;
                    int haveDeleteCount = 0;
                    for (int i = count - 1; i >= 0; i--)
                    {
                        HistoryInputModel? item = _inputHistory[i];

                        if (item == null)
                            continue;
                        // With useFixContent false, entries whose Code is FIX_ITEM are left out of
                        // the replay.
                        if (!useFixContent && item.Code == "FIX_ITEM")
                            continue;
                        if (item.Operation == UserOperation.PUSH_WORD)
                        {
                            v += item.Chinese;
                        }
                        else if (item.Operation == UserOperation.KEYDOWN)
                        {
                            int backSpaceCount = 0;

                            int delCount = 0;
                            if (item.KeyCode == -5)
                            {
                                backSpaceCount++;
                            }
                            
                            if (!string.IsNullOrEmpty(v))
                            {
                                int flag = 0;
                                if (haveBackCount > 0)
                                {
                                    flag++;
                                }
                                if (haveDeleteCount > 0)
                                {
                                    flag--;
                                }

                                if (backSpaceCount > 0 && v.Length >= backSpaceCount + flag)
                                {
                                    v = v.Remove(v.Length - backSpaceCount - flag, backSpaceCount);
                                }

                                if (delCount > 0 && v.Length > backSpaceCount + flag - 1)
                                {
                                    v = v.Remove(v.Length - backSpaceCount - flag + 1, delCount);
                                }
                            }
                        }
                    }

                    if (string.IsNullOrEmpty(v))
                        continue;

                    if (!lst.Contains(v))
                    {
                        lst.Add(v);
                    }
                }
            }
            catch (Exception ex)
            {
                
            }

            // Any exception during replay is swallowed, and the strings built up to that point are
            // returned.
            return lst;
        }

        public static void Add(HistoryInputModel item)
        {
            // Entries with $cmd in their text are never recorded.
            if (item.Chinese != null && item.Chinese.Contains("$cmd"))
                return;
            if (!ConfigManager.Current.SymbolToHistory)
            {
                // Unless SymbolToHistory is on, an entry whose text occurs within this
                // digit-and-punctuation string is skipped, so a lone ， or ! stays out of the
                // history.
                if (item.Chinese != null && "1234567890,;.'\"[]|\\/?{}!@#$%^&*()+=-`~_；：‘’“”《》【】，。、？！￥（）—…".Contains((item.Chinese)))
                    return;
            }
            

            // Trims the oldest entry only once the count exceeds 30, so the list tops out at 31
            // entries after the insert.
            if (_inputHistory.Count > 30)
            {
                _inputHistory.RemoveAt(_inputHistory.Count - 1);
            }

            _inputHistory.Insert(0, item);
        }

        /// <summary>
        /// Returns the index-th most recent committed word (0 is newest), or null when there are
        /// not that many committed words.
        /// </summary>
        public static HistoryInputModel? Get(int index)
        {
            List<HistoryInputModel>? lst =
                _inputHistory.Where(item => item.Operation == UserOperation.PUSH_WORD).ToList();
            if (index < lst.Count)
            {
                return lst[index];
            }
            return null;
        }
    }

    /// <summary>
    /// One history record, either a committed word (Code and Chinese) or a key press (KeyCode and
    /// KeyChar), told apart by Operation.
    /// </summary>
    public class HistoryInputModel
    {
        public UserOperation Operation { get; set; }
        public string Code { get; set; }
        public string Chinese { get; set; }
        public int KeyCode { get; set; }
        public string KeyChar { get; set; }

        /// <summary>
        /// Formats KeyCode as uppercase hex, so a KeyCode of -5 shows as 0xFFFFFFFB.
        /// </summary>
        public override string ToString()
        {
            return $"{Operation}:{Code}--{Chinese},0x{KeyCode:X}--{KeyChar}";
        }
    }
}
