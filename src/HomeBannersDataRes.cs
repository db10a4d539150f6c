/*
 * Response listing the home banners, each entry a BannerInfoModel.
 */
using UniLinq;
using UnityEngine;


public  class HomeBannersDataRes : BaseMsgPackDataRes
{
	public BannerInfoModel[] bannerList;
}
