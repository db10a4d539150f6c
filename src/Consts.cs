using UnityEngine;

/// <summary>
/// シェーダパラメータ追加方式
/// </summary>
public enum ShaderParamAddType
{
    /// <summary>
    /// Constant is listed first, so it is the enum's default value 0.
    /// </summary>
    Constant,       //!< 定数で追加
    Curve,          //!< アニメーションで追加
}
/// <summary>
/// シェーダパラメータアニメーションタイプ
/// </summary>
public enum ShaderParamColorAnimeType
{
    /// <summary>
    /// Clamp is listed first, so it is the default value 0.
    /// </summary>
    Clamp,          //!< そのまま
    Loop,           //!< 繰り返し
    PingPong,       //!< 往復
}
/// <summary>
/// シェーダーパラメータ制御対象
/// </summary>
public enum ShaderUVLabelType
{
    /// <summary>
    /// None is the default value 0. The other members are spelled as shader property names.
    /// </summary>
    None,
    _MainTex,       //!< テクスチャ
    _BumpMap,       //!< 法線マップ
    _DecalTex,      //!< 加工デカールテクスチャ
    _ParallaxMap,   //!< パララックスマップ
    _Illum,         //!< 堀込マスク
}
/// <summary>
/// Color変更対象
/// </summary>
public enum ShaderColorLabelType
{
    /// <summary>
    /// None is the default value 0. The other members are spelled as shader color property names.
    /// </summary>
    None,
    _Color,         //!< 主にマテリアルを赤ーっぽくしたいとき
    _SpecColor,     //!< 主にライトを反射させて、テッカってさせたいとき
    _Emission,      //!< 主にディヒューズを無視して光らせたいとときに
    _TintColor,     //!< 主に乗算合成するときに
}
/// <summary>
/// パラメータ変更対象
/// </summary>
public enum ShaderParamLabelType
{
    /// <summary>
    /// None is the default value 0. The other members are spelled as shader float property names.
    /// </summary>
    None,
    _Cutoff,        //!< 透過度
    _Shininess,     //!< 反射度
    _Parallax,      //!< 堀込の深さ
    _HeatForce,     //!< 歪み
    _Strength,      //!< モザイク、ピクセル、ブラー、強さ全般
}
