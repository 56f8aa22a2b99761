/*
 * Holds a start callback and a load job, set once in the constructor and exposed read-only through
 * the load interface.
 */
using System;
using UnityEngine;



/// <summary>
/// 処理実行時に実行できる関数を指定できる読み込み
/// </summary>
public class LoadFuncData : ILoadData
{
    Action loadStart;
    LoadSystem.LoadJob load;



    public LoadFuncData(Action loadStart, LoadSystem.LoadJob load)
    {
        this.loadStart = loadStart;
        this.load = load;
    }



    public Action LoadStart { get { return loadStart; } }



    public LoadSystem.LoadJob Load { get { return load; } }
}
