/// <summary>
/// UILabelに関連する便利機能を集めたクラス
/// </summary>
public static class UILabelUtility
{
	/// <summary>
	/// 改行文字の置換定数
	/// </summary>
	const string NL = "nl";

	/// <summary>
	/// 文字列中の<br>や<br/>を指定した文字列に置換する．
	///  処理を簡単にするために大文字小文字が違うだけでも違う文字列として置換する．
	/// </summary>
	/// <remarks>
	/// 処理を簡単にするために大文字小文字が違うだけでも違う文字列として置換する．
	/// </remarks>
	/// <param name="str">置換を行う文字列</param>
	/// <param name="replacement">置換に使用する文字列</param>
	/// <returns>置換された文字列</returns>
	public static string ReplaceNewLine( string str, string replacement = NL)
	{
		// 置換文字列の指定がなかった時は環境依存の改行コードに置換する
		if( NL == replacement ) {
			// Any replacement equal to "nl" is taken as the marker for the platform newline, so
			// the literal text "nl" can never be used as a replacement.
			replacement = System.Environment.NewLine;
		}

		// Matching is case-sensitive; mixed forms such as "<Br>" are left unchanged.
		str = str.Replace( "<br>", replacement );
		str = str.Replace( "<br/>", replacement );
		str = str.Replace( "<br />", replacement );

		str = str.Replace( "<BR>", replacement );
		str = str.Replace( "<BR/>", replacement );
		str = str.Replace( "<BR />", replacement );

		return str;
	}
}
