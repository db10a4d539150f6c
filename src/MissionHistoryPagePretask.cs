/*
 * Requests the mission history and, when it arrives, registers the mission atlases, a background,
 * and reward icon textures. Reward images are taken only from the first normal and first event
 * mission groups: their current missions, next missions, and completion rewards. addTexture sorts
 * each image by reward type into unit icons (.png) or materials (.jpg) and drops repeats. Each of
 * those two lists is registered only when it is not empty.
 */
using UnityEngine;
using System.Collections.Generic;
using HgModel;

public class MissionHistoryPagePretask : SwitchPagePretask {

    /// <summary>
    /// Filled by addTexture and read after all the loops. They are instance fields, so an instance
    /// used again would still hold names from an earlier response.
    /// </summary>
    private List<string> unitTextures = new List<string>();
    private List<string> materialTextures = new List<string>();
    
    public MissionHistoryPagePretask() {
    }

    public override void OnStartConnection() {
        // The stored mission model is removed before the history request is added.
        Singleton<DataBase>.Instance.DeleteModel<MissionListModel>();
        GetData<MissionRequest, MissionListModel>(OnReceiveMissionInfo, false).GetHistory();
    }

    private void OnReceiveMissionInfo(MissionListModel res) {
        // The atlases and background are registered inside the callback, so they are added only
        // after the response arrives.
        List<string> atlasNames = new List<string>();
        atlasNames.Add("mission_parts.png");
        atlasNames.Add("Item_Img.png");
        AddTextureList("atlas", atlasNames, false);

        List<string> backgroundNames = new List<string>();
        backgroundNames.Add("bg_presentbox.png");
        AddTextureList("background", backgroundNames, false);

        // Only index 0 of each group array is read; an empty array skips that group entirely.
        if (res.normalMission.Length > 0) {
            foreach (MissionDataModel missionData in res.normalMission[0].missionDataList) {
                foreach (MissionRewardModel rewardList in missionData.rewardList) {
                    addTexture(rewardList.img, rewardList.rewardType);
                }
            }
            foreach (MissionDataModel missionData in res.normalMission[0].nextMissionDataList) {
                foreach (MissionRewardModel rewardList in missionData.rewardList) {
                    addTexture(rewardList.img, rewardList.rewardType);
                }
            }
            foreach (MissionRewardModel completeRewardList in res.normalMission[0].compRewardList) {
                addTexture(completeRewardList.img, completeRewardList.rewardType);
            }
        }

        if (res.eventMission.Length > 0) {
            foreach (MissionDataModel missionData in res.eventMission[0].missionDataList) {
                foreach (MissionRewardModel rewardList in missionData.rewardList) {
                    addTexture(rewardList.img, rewardList.rewardType);
                }
            }
            foreach (MissionDataModel missionData in res.eventMission[0].nextMissionDataList) {
                foreach (MissionRewardModel rewardList in missionData.rewardList) {
                    addTexture(rewardList.img, rewardList.rewardType);
                }
            }
            foreach (MissionRewardModel completeRewardList in res.eventMission[0].compRewardList) {
                addTexture(completeRewardList.img, completeRewardList.rewardType);
            }
        }

        // An empty list is never registered, for example when no reward has type 1.
        if (unitTextures.Count > 0) {
            AddTextureList("unit/icon", unitTextures, false);
        }
        if (materialTextures.Count > 0) {
            AddTextureList("item/material", materialTextures, false);
        }
    }

    /// <summary>
    /// Type 1 adds texName.png to the unit icons and type 8 adds texName.jpg to the materials; any
    /// other type is ignored. Rewards (abc,1), (abc,1), (def,8) leave unitTextures as [abc.png] and
    /// materialTextures as [def.jpg].
    /// </summary>
    private void addTexture(string texName, int rewardType) {
        switch (rewardType) {
            // unit
            case 1:
                if (!unitTextures.Contains(texName + ".png")) {
                    unitTextures.Add(texName + ".png");
                }
                break;

            // material
            case 8:
                if (!materialTextures.Contains(texName + ".jpg")) {
                    materialTextures.Add(texName + ".jpg");
                }
                break;

        }
    }
}
