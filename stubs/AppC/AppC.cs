// Stand-in for the AppC ad SDK, not the SDK: each call prints the ad it would show.
using System;

public class AppC {

	public enum Horizon {
		Right
	}

	public enum Vertical {
		Bottom
	}

	public enum CutinView {
		Finish
	}

	public static void SetupMediaKey_iOS(string mediaKey) {
		Console.WriteLine("[ad] iOS media key set");
	}

	public static void ShowMoveIconView(Horizon horizon, Vertical vertical) {
		Console.WriteLine("[ad] icon ad at " + horizon + " " + vertical);
	}

	public static void ShowCutinViewFinish_Android(CutinView view) {
		Console.WriteLine("[ad] " + view + " cut-in ad");
	}
}
