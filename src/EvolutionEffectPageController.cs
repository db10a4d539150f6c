/*
 * Plays the evolution result screen. On enable it reads the selected-unit model, adds that unit's
 * dot character under the unit parent, and turns on the background for its attribute and the star
 * object for its rarity and evolution level. It then shows one sprite slot for each evolution
 * material before starting the effect. If no unit is selected, it switches straight to the unit
 * detail page, and StopEvolveEffect hides the effect and makes the same switch.
 */
using System;
using UnityEngine;

public class EvolutionEffectPageController : UIControllerBase
{
    /// <summary>
    /// Background objects, one for each attribute group, of which ShowEvolveResult turns on at most
    /// one.
    /// </summary>
    [Serializable]
    public class AttributeBackground
    {
        public GameObject attributeFire;
        public GameObject attributeWater;
        public GameObject attributeWind;
        public GameObject attributeLight;
        public GameObject attributeDark;
    }

    /// <summary>
    /// Star transition objects: on a first evolution the "rarity minus one to rarity" object is
    /// turned on, otherwise the "rarity to rarity" object, so rarity 3 gives star2to3 or star3to3.
    /// </summary>
    [Serializable]
    public class RareStar
    {
        public GameObject star1to2;
        public GameObject star2to2;
        public GameObject star2to3;
        public GameObject star3to3;
        public GameObject star3to4;
        public GameObject star4to4;
        public GameObject star4to5;
        public GameObject star5to5;
        public GameObject star5to6;
        public GameObject star6to6;
        public GameObject star6to7;
        public GameObject star7to7;
    }

    public GameObject Effect;
    public Transform UnitParentTrans;
    public AttributeBackground attributeBG;
    public RareStar rareStar;
    /// <summary>
    /// Indexed in parallel with materialObject, one slot per material, so both arrays need at least
    /// as many entries as there are materials.
    /// </summary>
    public UISprite[] materialSprite;
    public GameObject[] materialObject;

    private void OnEnable()
    {
        // The atlas is set before the result is built, so the sprite names assigned in
        // ShowEvolveResult are looked up after it is in place.
        SetAtlasTexture();
        ShowEvolveResult();
    }

    private void ShowEvolveResult()
    {
        UnitSelectedModel unitSelectedModel = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
        if (unitSelectedModel != null)
        {
            //覚醒前のドットキャラクター表示
            GameObject unit = NGUITools.AddChild(UnitParentTrans.gameObject, unitSelectedModel.dotUnit);
            GameObjectUtility.Reset(unit);

            //属性値判定
            var attribute = unitSelectedModel.unitModel.unitMst.attribute;
            // Attribute values pair up: 1 and 6 show fire, 2 and 7 water, 3 and 8 wind, 4 and 9
            // light, 5 and 10 dark, and any other value shows no background.
            switch (attribute)
            {
                case 1:
                case 6:
                    attributeBG.attributeFire.SetActive(true);
                    break;
                case 2:
                case 7:
                    attributeBG.attributeWater.SetActive(true);
                    break;
                case 3:
                case 8:
                    attributeBG.attributeWind.SetActive(true);
                    break;
                case 4:
                case 9:
                    attributeBG.attributeLight.SetActive(true);
                    break;
                case 5:
                case 10:
                    attributeBG.attributeDark.SetActive(true);
                    break;
            }

            //覚醒前後のレアリティ判定
            var rarity = unitSelectedModel.unitModel.unitMst.rarity;
            var evolut = unitSelectedModel.unitModel.unitMst.evolutionLevel;
            // Only evolutionLevel 1 counts as a first evolution, and rarities outside 2 to 7 turn
            // on no star object.
            bool isFirstEvolution = evolut == 1 ? true : false;
            switch (rarity)
            {
                case 2:
                    if (isFirstEvolution) rareStar.star1to2.SetActive(true);
                    else rareStar.star2to2.SetActive(true);
                    break;
                case 3:
                    if (isFirstEvolution) rareStar.star2to3.SetActive(true);
                    else rareStar.star3to3.SetActive(true);
                    break;
                case 4:
                    if (isFirstEvolution) rareStar.star3to4.SetActive(true);
                    else rareStar.star4to4.SetActive(true);
                    break;
                case 5:
                    if (isFirstEvolution) rareStar.star4to5.SetActive(true);
                    else rareStar.star5to5.SetActive(true);
                    break;
                case 6:
                    if (isFirstEvolution) rareStar.star5to6.SetActive(true);
                    else rareStar.star6to6.SetActive(true);
                    break;
                case 7:
                    if (isFirstEvolution) rareStar.star6to7.SetActive(true);
                    else rareStar.star7to7.SetActive(true);
                    break;
            }

            //素材表示
            foreach (var target in materialObject)
            {
                target.SetActive(false);
            }
            int i = 0;
            UnitEvolutionDetailModel unitEvolutionDetailModel = Singleton<DataBase>.Instance.GetModel<UnitEvolutionDetailModel>();
            // The material list comes from the evolution detail model rather than from the
            // selected-unit model.
            UnitEvolutionMaterialDataModel[] UnitEvolutionMaterialList = unitEvolutionDetailModel.unitData.unitMst.unitLostEvolutionMaterial;
            for (int j = 0, loop = UnitEvolutionMaterialList.Length; j < loop; j++)
            {
                UnitEvolutionMaterialDataModel unitEvolutionMaterialDataModel = UnitEvolutionMaterialList[j];
                var materialAttribute = unitEvolutionMaterialDataModel.evolutionMaterialMst.attribute;
                var materialRarity = unitEvolutionMaterialDataModel.evolutionMaterialMst.rarity;
                // For example, attribute 2 with rarity 4 gives the sprite name "water_2".
                string materialAttributeStr = GetSpriteName(materialAttribute, materialRarity);

                materialSprite[i].spriteName = materialAttributeStr;
                materialObject[i].SetActive(true);
                i++;
            }

            Effect.SetActive(true);
        }
        else
        {
            Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitDetailPretask(), null);
        }
    }

    /// <summary>
    /// Appends a prefix for attributes 1 to 5 and a digit 1 to 5 for rarities 3 to 7; a value
    /// outside these ranges adds nothing for its part, so attribute 4 with rarity 7 gives
    /// "bright_5" and an unknown attribute with rarity 3 gives "1".
    /// </summary>
    public string GetSpriteName(int materialAttribute, int materialrarity)
    {
        string materialAttributeStr = string.Empty;
        switch (materialAttribute)
        {
            case 1:
                materialAttributeStr += "fire_";
                break;
            case 2:
                materialAttributeStr += "water_";
                break;
            case 3:
                materialAttributeStr += "wind_";
                break;
            case 4:
                materialAttributeStr += "bright_";
                break;
            case 5:
                materialAttributeStr += "dark_";
                break;
        }

        switch (materialrarity)
        {
            case 3:
                materialAttributeStr += "1";
                break;
            case 4:
                materialAttributeStr += "2";
                break;
            case 5:
                materialAttributeStr += "3";
                break;
            case 6:
                materialAttributeStr += "4";
                break;
            case 7:
                materialAttributeStr += "5";
                break;
        }

        return materialAttributeStr;
    }

    public void StopEvolveEffect()
    {
        // The effect is hidden first, and then the clean load to the unit detail page is made, the
        // same switch used when no unit is selected.
        Effect.SetActive(false);
        Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitDetailPretask(), null);
    }
}
