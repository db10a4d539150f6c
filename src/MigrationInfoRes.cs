/*
 * Response carrying one MigrationInfoModel in migrationInfo.
 */
using UniLinq;
using UnityEngine;

public class MigrationInfoRes : BaseMsgPackDataRes
{
    /// <summary>
    /// 機種変コード情報
    /// </summary>
    public MigrationInfoModel migrationInfo;
}
