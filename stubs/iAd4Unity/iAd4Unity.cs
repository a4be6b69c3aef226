// Stands in for the iAd4Unity plug-in, written for this headless build; it serves no ads, it only keeps the banner state.
public class iAd4Unity {
	public enum BannerPosition { TopCenter, BottomCenter }

	private static bool visible;
	private static BannerPosition position = BannerPosition.TopCenter;

	public static void ShowBannerWithPosition(BannerPosition p) {
		position = p;
		visible = true;
	}

	public static void ShowBanner() {
		visible = true;
	}

	public static void HideBanner() {
		visible = false;
	}

	public static bool IsBannerVisible() {
		return visible;
	}

	internal static void Reset() {
		visible = false;
		position = BannerPosition.TopCenter;
	}

	internal static string Describe() {
		return visible ? "banner: " + position : null;
	}
}
