/*
 * Keeps a static, newest-first log of input events shared by all callers and derives committed
 * text and automatic phrase candidates from it. Add resolves $cmd( candidates, drops symbols when
 * configured and inserts the entry at the front. It then counts committed characters and feeds
 * both the push list and AddAutoWordList. Concat rebuilds the text of the newest entries in typing
 * order, undoing backspaces. AddAutoWordList codes those strings through GenerateCode and stores
 * them so that GetAutoWordList can look a phrase up by code.
 */
using System.Text.RegularExpressions;
using System.Globalization;
using VelmeRix.Maui;

namespace VelmeRix;

/// <summary>
/// 用户输入历史
/// </summary>
public class HistoryInput
{
	/// <summary>
	/// 记录历史条数
	/// </summary>
	private const int MAX_HISTORY_COUNT = 150;
	/// <summary>
	/// Index 0 is the newest entry.
	/// </summary>
	private static List<HistoryInputModel> _inputHistory = new(MAX_HISTORY_COUNT);
	/// <summary>
	/// Filled by Add with the newest entry at index 0. RemoveLastInput drops that newest entry, and
	/// Clear leaves this list untouched.
	/// </summary>
	private static List<HistoryInputModel> _pushList = new(MAX_HISTORY_COUNT);//推屏的记录队列

	private static readonly Maui.Services.InputCounterService _inputCounterService = new Maui.Services.InputCounterService();


	private static Regex _checkRegex = new Regex(@"[a-z0-9,;.'\\\""\[\]\|\/\?{}\!\@\#\$\%\^\&\*\(\)\+\=\-\`~_；：‘’“”《》【】，。、？！￥（）—…\s]");

	/// <summary>
	/// 取所有历史记录
	/// </summary>
	/// <returns></returns>
	public static List<HistoryInputModel> GetAll() => _inputHistory;

	/// <summary>
	/// 推屏
	/// </summary>
	public static List<HistoryInputModel> PushList
	{
		// Returns the live list, so any change a caller makes alters the shared state.
		get
		{
			return _pushList;
		}
	}

	/// <summary>
	/// 原始项
	/// </summary>
	public static int RawLength => _inputHistory.Count;

	/// <summary>
	/// 原始
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public static HistoryInputModel? RawGet(int index)
	{
		if (index < _inputHistory.Count)
		{
			return _inputHistory[index];
		}
		return null;
	}

	/// <summary>
	/// 清空
	/// </summary>
	public static void Clear()
	{
		_inputHistory.Clear();
	}

	/// <summary>
	/// 显示的记录数
	/// </summary>
	public static int Length => _inputHistory.Count(item => item.Operation == UserOperation.PUSH_WORD);
	/// <summary>
	/// 有效内容的记录数
	/// </summary>
	public static int ContentLength => _inputHistory.Count(item => item.Operation == UserOperation.DOWN && !item.Chinese.StartsWith("$cmd({last_") && !item.Chinese.EndsWith(")"));

	private static List<MaBiaoItem> AutoWordList { get; set; } = new(AUTOWORD_LIST_COUNT);

	/// <summary>
	/// 准备自动上屏的队列
	/// </summary>
	private static readonly List<string> TempList = new();
	/// <summary>
	/// 准备自动上屏的队列
	/// </summary>
	private static readonly Dictionary<string, List<string>> TempDictionary = new();

	/// <summary>
	/// 拼接若干项，用于各种计算
	/// </summary>
	/// <param name="length">拼接几项</param>
	/// <param name="useFixContent">是否使用矫正的内容</param>
	/// <returns></returns>
	public static List<string>? Concat(int length, bool useFixContent = true)
	{
		// Returns null for a zero length or an empty history; a length larger than the history is
		// cut down to its size.
		if (length == 0)
		{
			return null;
		}
		if (_inputHistory.Count == 0)
		{
			return null;
		}
		if (length > _inputHistory.Count)
		{
			length = _inputHistory.Count;
		}

		var stringCollection = new List<string>();

		try
		{
			// String i joins the i newest entries from oldest to newest. Example, newest first:
			// DOWN 们, backspace, DOWN 我门. i=1 gives 们. i=2 gives 们 again, because a backspace on
			// empty text does nothing, and it is skipped as a duplicate. i=3 gives 我门, then 我,
			// then 我们.
			for (var i = 1; i <= length; i++)
			{

				var str = string.Empty;
				var quotationMarkCount = 0;//仲裁中的引号数，0:无 偶数:有仲裁结束 奇数:有仲裁中
				var termCount = 0;//当前考察项的索引

				for (var pos = i - 1; pos >= 0; pos--)
				{
					var item = _inputHistory[pos];
					if (item == null)
					{
						continue;
					}
					if (!useFixContent && item.Code == "FIX_ITEM")
					{
						continue;
					}

					if (item.Operation == UserOperation.DOWN)
					{
						if (!item.Chinese.StartsWith("$cmd"))
						{
							str += item.Chinese;
						}
					}
					else if (item.Operation == UserOperation.KEYDOWN)
					{
						var backspaceLength = 0;
						var deleteLength = 0;
						//退格键
						if (item.KeyCode == -5)
						{
							backspaceLength++;
						}
						if (!string.IsNullOrEmpty(str))
						{
							var offset = 0;
							if (termCount > 0)//之后多考察一项
							{
								offset++;
							}
							if (quotationMarkCount > 0)//之后多含仲裁中的起引号
							{
								offset--;
							}
							if (backspaceLength > 0 && str.Length >= (backspaceLength + offset))
							{
								str = str.Remove(str.Length - backspaceLength - offset, backspaceLength);
							}
							if (deleteLength > 0 && str.Length >= (backspaceLength + offset - 1))
							{
								str = str.Remove(str.Length - backspaceLength - offset + 1, deleteLength);
							}
						}
					}
				}
				if (!string.IsNullOrEmpty(str) && !stringCollection.Contains(str))
				{
					stringCollection.Add(str);
				}
			}
		}
		catch (Exception)
		{
		}

		// If an entry throws, the strings finished before it are still returned.
		return stringCollection;
	}

	const int AUTOWORD_LIST_COUNT = 10;

	/// <summary>
	/// 添加记录
	/// </summary>
	/// <param name="item"></param>
	/// <param name="keep"></param>
	public static void Add(HistoryInputModel item, bool keep = false, bool addToSta = true)
	{
		// Saved before the $cmd candidate is resolved, so the character-count check below still
		// sees the command form.
		var oldItemChinese = item.Chinese;
		if (!string.IsNullOrEmpty(item.Chinese) && item.Chinese.StartsWith("$cmd") && item.Chinese.EndsWith(")") && !keep)
		{
			item.Chinese = ZhiTongCommand.GetCandiContent(
			 global::Android.App.Application.Context,
			  item.Chinese);
		}
		if (!ConfigManager.Current.SymbolToHistory)
		{
			// With SymbolToHistory off, a symbol is dropped completely: it is not logged, counted
			// or pushed.
			if (ConfigManager.SymbolListWithNum.Contains(item.Chinese))
			{
				return;
			}
		}
		// The check runs before the insert: at 151 entries the last and oldest one is removed, and
		// the new entry brings the count back to 151.
		if (_inputHistory.Count > MAX_HISTORY_COUNT)
		{
			_inputHistory.RemoveAt(_inputHistory.Count - 1);
		}
		ConfigManager.Logger?.Log("-----------histoty add-----------");
		_inputHistory.Insert(0, item);
		if (item.Operation == UserOperation.DOWN && !string.IsNullOrEmpty(item.Chinese) && addToSta && !oldItemChinese.StartsWith("$cmd("))
		{
			// Counts text elements, so a character built from several code units counts once.
			_inputCounterService.AddCount(new StringInfo(item.Chinese).LengthInTextElements);
		}
		//自动词条
		if (item.Operation == UserOperation.DOWN && !string.IsNullOrEmpty(item.Chinese) && addToSta)
		{
			if (ConfigManager.Current.AutoWordMaxCount > 0)
			{
				AddAutoWordList(item);
			}
		}
		if (item.Operation == UserOperation.DOWN && !string.IsNullOrEmpty(item.Chinese) && !item.Chinese.StartsWith("$cmd("))
		{
			PushList.Insert(0, item);
		}
	}



	/// <summary>
	/// 添加到自动词条
	/// </summary>
	/// <param name="item"></param>
	private static void AddAutoWordList(HistoryInputModel item)
	{
		// Requires at least two PUSH_WORD entries in the history.
		if (item.Operation != UserOperation.DOWN || string.IsNullOrEmpty(item.Chinese) || item.Chinese.StartsWith("$cmd(") || Length <= 1)
		{
			return;
		}
		// Every joined string except the one equal to the new entry becomes a candidate once,
		// because TempList remembers it until ClearAutoWordList.
		var all = Concat(_inputHistory.Count, true);
		foreach (var itemStr in all)
		{
			if (itemStr == item.Chinese)
			{
				continue;
			}

			var code = string.Empty;
			if (TempList.Contains(itemStr))
			{
				continue;
			}
			var codeLength = ConfigManager.Current.AutoPushCodeLength;
			if (itemStr.Length < codeLength)
			{
				code = GenerateCode(itemStr);
			}
			else
			{
				// Long strings are coded from their first codeLength - 1 chars plus the last char:
				// with AutoPushCodeLength 3, 我们的家 is coded as 我们家.
				code = GenerateCode(itemStr.Substring(0, codeLength - 1) + itemStr.Remove(0, itemStr.Length - 1));
			}
			if (string.IsNullOrEmpty(code))
			{
				// A string that cannot be coded stops the whole pass, not just this candidate.
				return;
			}
			if (TempDictionary.TryGetValue(code, out var phrases))
			{
				if (phrases.Contains(itemStr))
				{
					continue;
				}
				phrases.Add(itemStr);
			}
			else
			{
				TempDictionary.Add(code, new List<string>(1) { itemStr });
			}
			var outitem = new MaBiaoItem
			{
				Code = code,
				Chinese = itemStr,
				Index = -1
			};
			// Trimming happens before the add, so the list holds up to AUTOWORD_LIST_COUNT + 1
			// entries and drops the oldest first.
			if (AutoWordList.Count > AUTOWORD_LIST_COUNT)
			{
				AutoWordList.RemoveAt(0);
			}
			TempList.Add(itemStr);
			AutoWordList.Add(outitem);
		}
	}

	/// <summary>
	/// This cache is separate from the single-word cache in FixTools and is reloaded whenever it is
	/// null or empty.
	/// </summary>
	private static IEnumerable<MaBiaoItem> _singleWordMb = null;

	/// <summary>
	/// 3码造词
	/// </summary>
	/// <param name="text"></param>
	/// <returns></returns>
	private static string GenerateCode(string text)
	{
		var txtChars = text.ToArray();
		var outCode = string.Empty;
		if (_singleWordMb == null || !_singleWordMb.Any())
		{
			_singleWordMb = ConfigManager.Current.MainSingleWords;
		}

		for (var i = 0; i < txtChars.Length; i++)
		{
			var @char = txtChars[i];
			// Uses the entry with the lowest Index for the char; a char missing from the table
			// makes the whole code empty.
			var mbItem = _singleWordMb.Where(item => item.Chinese == @char.ToString()).MinBy(item => item.Index);
			if (mbItem == null)
			{
				return string.Empty;
			}
			// For up to two chars, each contributes its first two code letters, so codes abc and
			// de give abde. For three chars, each contributes its first letter. For more, the code
			// takes the first letters of chars 0 to 3 and of the last char.
			if (txtChars.Length <= 2)
			{
				outCode += mbItem.Code.Length > 2 ? mbItem.Code.Substring(0, 2) : mbItem.Code;
			}
			else if (txtChars.Length <= 3)
			{
				outCode += mbItem.Code[0];
			}
			else if (txtChars.Length > 3)
			{
				if (i <= 3)
				{
					outCode += mbItem.Code[0];
				}
				else if (i == txtChars.Length - 1)
				{
					outCode += mbItem.Code[0];
				}
			}
		}
		return outCode;
	}

	/// <summary>
	/// 通过自动词条的重码获取上屏文字
	/// </summary>
	/// <param name="code"></param>
	/// <returns></returns>
	public static MaBiaoItem? GetAutoWordList(string code)
	{
		// Returns the oldest stored candidate with that code.
		return AutoWordList.FirstOrDefault(item => item.Code == code);
	}
	/// <summary>
	/// 清空自动词条
	/// </summary>
	public static void ClearAutoWordList()
	{
		TempList?.Clear();
		TempDictionary?.Clear();
		AutoWordList?.Clear();
		// Also empties the input history, but not the push list.
		_inputHistory.Clear();
	}

	/// <summary>
	/// 只取录入项
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public static HistoryInputModel? Get(int index)
	{
		// index counts only PUSH_WORD entries, newest first.
		var list = _inputHistory.Where(item => item.Operation == UserOperation.PUSH_WORD).ToList();
		if (index < list.Count)
		{
			return list[index];
		}
		return null;
	}

	/// <summary>
	/// 移除推屏的最后一次
	/// </summary>
	public static void RemoveLastInput()
	{
		if (_pushList.Count > 0)
		{
			_pushList.RemoveAt(0);
		}
	}
}

/// <summary>
/// 用户输入历史
/// </summary>
public class HistoryInputModel
{
	/// <summary>
	/// 操作类型
	/// </summary>
	public UserOperation Operation { get; set; }
	/// <summary>
	/// 编码
	/// </summary>
	public string? Code { get; set; }

	/// <summary>
	/// 汉字
	/// </summary>
	public string? Chinese { get; set; }

	/// <summary>
	/// 按键
	/// </summary>
	public int KeyCode { get; set; }

	/// <summary>
	/// 按键内容
	/// </summary>
	public string? KeyChar { get; set; }

	private bool _pushScreen = true;


	/// <summary>
	/// 是否推上屏
	/// </summary>
	public bool PushScreen
	{
		get
		{
			return _pushScreen;
		}
		set
		{
			_pushScreen = value;
		}
	}

	public override string ToString()
	{
		// KeyCode is printed as hexadecimal two's complement, so -5 gives 0xFFFFFFFB.
		return Operation + ":" + Code + "--" + Chinese + "," + "0x" + KeyCode.ToString("X")
			+ "--" + KeyChar;
	}
}
