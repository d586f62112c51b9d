/*
 * Serializable export records: each holds a name, an answers string and a last index, and the
 * wrapper holds an array of them.
 */
using System.Collections.Generic;
using UnityEngine;

// ==========================================
// 核心數據結構
// ==========================================
// --- 匯出用的外部格式 ---
[System.Serializable]
public class ExternalExamFormat
{
    public string name;
    public string answers;
    public int lastIndex;
}

// --- 匯出用的包裝器 ---
[System.Serializable]
public class ExternalExamWrapper
{
    public ExternalExamFormat[] Items;
}
