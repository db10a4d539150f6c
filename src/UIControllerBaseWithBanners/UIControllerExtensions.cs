/*
 * Extension helpers that let banner buttons open the summon page. When a button is created its
 * GameObject name stores the banner id, and on tap the id is parsed back to find the
 * BannerInfoModel. That model's link string picks which summon tab a SummonTopPagePretask opens
 * when PageSwitchManager switches pages. A second path starts from battle: it switches scenes and
 * adds a battle-end pretask before the summon one.
 */
using System.Text.RegularExpressions;

namespace UIControllerBaseWithBanners
{
	public static class UIControllerExtensions
	{
		#region Banner Button UICommon

        /// <summary>
        /// バナーをタップした時に、タップしたバナーのmodelを取得できるように、
        /// ボタン転生時に名前をセットしておくメソッド
        /// </summary>
		public static void SetBannerButtonName(this UIControllerBase controller, UnityEngine.GameObject bannerButton, BannerInfoModel bannerModel)
		{
			// For example, bannerId 12 gives "Banner_Button_12", the form GetBannerModelFromButton
			// parses back.
			bannerButton.name = string.Format("Banner_Button_{0}", bannerModel.bannerId);
		}

        /// <summary>
        /// バナータップ時にバナーのmodelを取得するためのメソッド
        /// </summary>
		public static BannerInfoModel GetBannerModelFromButton(this UIControllerBase controller, UnityEngine.GameObject bannerButton)
		{
			// The pattern isn't anchored, so the prefix may appear anywhere in the name, and the
			// group takes everything after it.
			var regex = new Regex("Banner_Button_(?<bannerId>.*)");
			var match = regex.Match(bannerButton.name);
			// A name without the prefix falls back to id 0. A suffix that isn't an integer makes
			// int.Parse throw a FormatException.
			var bannerIdString = match.Success ? match.Groups["bannerId"].Value : "0";
			var bannerId = int.Parse(bannerIdString);
			return Singleton<DataBase>.Instance.FindModel<BannerInfoModel>((model) => { return model.bannerId == bannerId; });
		}

        /// <summary>
        /// 召喚ページの指定のページに遷移させる
        /// </summary>
        /// <param name="summon">"summon_top_page/normal" などの指定文字列</param>
		public static void SwitchToSummonPage(this UIControllerBase controller, string summon)
		{
			Singleton<PageSwitchManager>.Instance.SwitchPage(
				"summon_top_page",
				PageSwitchManager.Effect.Loading,
				PageSwitchManager.LoadType.Clean,
				preTask: CreateSummonTopPagePretask(summon),
				onSuccess: null
			);
		}

		public static void SwitchToSummonPage(this UIControllerBase controller, UnityEngine.GameObject bannerButton)
		{
			var bannerModel = GetBannerModelFromButton(controller, bannerButton);
			// A null model becomes "default" in PickupBannerLink, which opens tab 1.
			SwitchToSummonPage(controller, PickupBannerLink(bannerModel));
		}

		public static void SwitchFromBattleToSummonPage(this UIControllerBase controller, string summon)
		{
			var commonPretask = new CommonPretaskProxy();

			var battleModel = Singleton<DataBase>.Instance.GetModel<BattleResultModel>(); //取っておいた戦闘結果を後から引き渡す必要がある。
			// The battle-end pretask is added before the summon pretask.
			commonPretask.AddPreTask(new BattleEndPreTask(battleModel));
			commonPretask.AddPreTask(CreateSummonTopPagePretask(summon));

			Singleton<PageSwitchManager>.Instance.SwitchScene(
				"main_scene",
				"summon_top_page",
				PageSwitchManager.Effect.Loading,
				preTask: commonPretask
			);
		}

		/// <summary>
		/// 文字列から召喚ページの指定部分を開きにいくpretaskを生成する
		/// </summary>
		private static SummonTopPagePretask CreateSummonTopPagePretask(string summon)
		{
			// Every branch below assigns a value, so this is never null when passed on.
			int? openMenuTab = null;
			//デフォルトの遷移先はガチャ2にした
			switch (summon)
			{
				case "summon_top_page/normal":
					openMenuTab = 0;
					break;
				case "summon_top_page/chijoukai":
					openMenuTab = 1;
					break;
				case "summon_top_page/seireikai":
					openMenuTab = 2;
					break;
				case "summon_top_page/wanokuni":
					openMenuTab = 3;
					break;
                case "summon_top_page/rengoku":
                    openMenuTab = 4;
					break;
				case "summon_top_page/tenjoukai":
					openMenuTab = 5;
					break;
                case "summon_top_page/menkai":
                    openMenuTab = 6;
					break;
                case "summon_top_page/kishinkai":
                    openMenuTab = 7;
					break;
                case "summon_top_page/event":
                    // The event entry uses 9999 rather than the next number in sequence.
                    openMenuTab = 9999;
					break;
				// Any other string, including "default" from PickupBannerLink, opens tab 1, the
				// same tab as chijoukai.
				default:
					openMenuTab = 1;
					break;
			}
			return new SummonTopPagePretask(openMenuTab, false);
		}

		/// <summary>
		/// バナーモデルから召喚ページ遷移時の文字列を取得する
		/// </summary>
		private static string PickupBannerLink(BannerInfoModel bannerModel)
		{
			return bannerModel == null ? "default" : bannerModel.link;
		}

		#endregion
	}
}
