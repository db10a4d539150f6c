/*
 * Prepares the footer menu by requesting field summaries, menu data and next-story data, and
 * queues the footer atlas. The field summary callback then queues one image for each active field.
 * With forceLoad, which is the default, the stored field summary and next-story models are deleted
 * before their requests are made. useUnload is switched off for this task.
 */
using System.Collections.Generic;
using UnityEngine;

public class FooterMenuPagePretask : ConnectionTask
{
	private bool forceLoad;

    public FooterMenuPagePretask(bool forceLoad = true)
    {
		this.forceLoad = forceLoad;
	}

    public override void OnStartConnection()
    {
		this.useUnload = false;
	
		if(forceLoad) {
			Singleton<DataBase>.Instance.DeleteModel<FieldSummaryModel[]>();
			Singleton<DataBase>.Instance.DeleteModel<NextStoryDataModel>();
		}
        //fieldSummary
		this.GetData<HomeGetFieldSummaryListRequest, FieldSummaryModel[]>(this.onReceiveFieldSummary);

		//menu
		this.GetData<MenuRequest, MenuDataModel>();

		// next story
		this.GetData<FooterGetNextStoryRequest, NextStoryDataModel>();
		
        var atlasList = new List<string> {
            "footer_menu_parts.png"
        };
        AddTextureList("atlas", atlasList, true);
    }

	private void onReceiveFieldSummary(FieldSummaryModel[] model)
	{
        var imageList = new List<string>();
        foreach(var fieldSummary in model)
        {
			// Inactive fields and fields without an image name are skipped; for example, an active
			// field with img "f01" adds "f01.png" under "field".
			if(!fieldSummary.active)continue;//アクティブでなければ取得しない
			if(string.IsNullOrEmpty(fieldSummary.img))continue;
			imageList.Add(fieldSummary.img + ".png");
		}
        AddTextureList("field", imageList);
	}
}
