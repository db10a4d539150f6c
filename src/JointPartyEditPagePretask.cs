/*
 * Prepares data and assets for a party-editing page, choosing its work from the constructor's from
 * value. With 1 it always requests the joint party list. With 2 it reuses the stored
 * PartyEditRuntimeModel: it loads only the preview unit's bundle when a unit is set, and otherwise
 * requests the party list. When JointPartyEditPageController.InChangeUnit is set and a unit is
 * selected, it also fetches that unit's full data and writes it into the runtime model. Received
 * party lists are stored in DataBase and turned into bundle and icon texture lists.
 */
using HgResponse;
using System.Collections.Generic;
using UnityEngine;

public class JointPartyEditPagePretask : ConnectionTask {
    /// <summary>
    /// Selects the branch in OnStartConnection. Values other than 1 or 2 skip both the switch work
    /// and the party request, so only the change-unit check and the unload settings run.
    /// </summary>
    private int from;

    /// <param name="from">1:jointparty 2:party</param>
    public JointPartyEditPagePretask(int from) {
        this.from = from;
    }

    public override void OnStartConnection() {
        switch (from) {
            case 1:
                // the party edit page to receive the party information
                AddApiRequest(MsgPackDataAPI.CreateConnection<JointPartyRes>("/party/edit_joint_parties", OnReceivePartiesInfo));
                break;
            case 2:
                // When no runtime model is stored, case 2 adds nothing at all.
                PartyEditRuntimeModel model = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
                if (model != null) {
                    if (model.UnitModel != null) {
                        List<string> assetbundlePathList = new List<string>();

                        // A unitMstId of 0 or less adds no path, but the bundle list is still
                        // registered, just empty.
                        if (model.UnitModel.unitMstId > 0) {
                            assetbundlePathList.Add(model.UnitModel.unitMst.assetName);
                        }

                        // load the preview unit lightcharacter assetbundles
                        AddAssetbundleList("lightcharacter", assetbundlePathList, true, false);
                    } else {
                        AddApiRequest(MsgPackDataAPI.CreateConnection<JointPartyRes>("/party/edit_joint_parties", OnReceivePartiesInfo));
                    }

                }
                break;
        }

        // This check does not depend on from, so the unit request can be added in the same run as
        // the party request or the preview bundle.
        if (JointPartyEditPageController.InChangeUnit) {
            UnitSelectedModel selectedUnit = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
            if (selectedUnit != null && selectedUnit.unitModel != null) {
                AddApiRequest(MsgPackDataAPI.CreateConnection<EntireUnitRes>("/unit/get_entire_unit?unit_data_id=" + selectedUnit.unitModel.unitDataId, OnReceiveEntireUnitInfo));
            }
        }

        // These run at the end of every start, whichever branches were taken.
        SetUnloadAssetBundleAll(false);
        SetUnloadTextureAll(false, false);
    }

    private void OnReceivePartiesInfo(JointPartyRes res) {
        if (res.header.IsSuccess()) {
            // save the joint party data model
            Singleton<DataBase>.Instance.SetModel<JointPartyModel[]>(res.partyList);

            List<string> assetbundlePathList = new List<string>();
            List<string> iconTexturePathList = new List<string>();

            // Slots whose unitDataId is 0 count as empty and add nothing. Each filled slot adds
            // one bundle name and one icon name, so two filled slots give two entries in each
            // list. Duplicates across parties are kept.
            foreach (JointPartyModel jointPartyModel in res.partyList) {
                if (jointPartyModel.partyUnit != null) {
                    foreach (PartyUnitModel partyUnitModel in jointPartyModel.partyUnit) {
                        if (partyUnitModel.unitDataId != 0) {
                            // unit lightcharacter
                            assetbundlePathList.Add(partyUnitModel.assetName);

                            // unit icon
                            iconTexturePathList.Add(partyUnitModel.img + ".png");
                        }
                    }
                }
            }

            // load the party unit lightcharacter assetbundles
            AddAssetbundleList("lightcharacter", assetbundlePathList, true, false);

            // load the party unit icon textures
            AddTextureList("unit/icon", iconTexturePathList, false);
        } else {
            // On failure the method only logs: no model is stored and no asset lists are added.
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
        }
    }

    private void OnReceiveEntireUnitInfo(EntireUnitRes res) {
        if (res.header.IsSuccess()) {
            // The unit is written only into an existing runtime model; if none is stored, the
            // received unit is dropped.
            PartyEditRuntimeModel runtimeModel = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
            if (runtimeModel != null) {
                runtimeModel.UnitModel = res.unit;
            }

        } else {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
        }
    }
}
