// Money text, as TsTools.MoneyStr writes it.
public static class MoneyExtensions {

	public static string MoneyStr (this float val) {
		return TsTools.MoneyStr (val);
	}

	public static string MoneyStr (this int val) {
		return TsTools.MoneyStr (val);
	}
}
