using System;
using UnityEngine;

/// <summary>
/// キャラクター状態の基底
/// </summary>
public abstract class CharaStateBase : IFsmData
{
    /// <summary>
    /// キャラクター情報
    /// </summary>
    private CharacterStateData stateData;


    /// <summary>
    /// キャラクターのステート
    /// </summary>
    private Character.State state;

    /// <summary>
    /// 視線を向けるかどうか
    /// </summary>
    public abstract bool IsLookAt { get; }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="state"></param>
    /// <param name="stateData"></param>
    public CharaStateBase(Character.State state,CharacterStateData stateData)
    {
        this.stateData = stateData;
        this.state = state;
    }

    /// <summary>
    /// 状態データ
    /// </summary>
    protected CharacterStateData StateData
    {
        get { return stateData; }
    }

    /// <summary>
    /// 自分のステート
    /// </summary>
    protected Character.State State
    {
        get { return state; }
    }

    /// <summary>
    /// Enter用のFSM用
    /// </summary>
    /// <returns></returns>
    public Action FsmEnter
    {
        get {
            return new Action(Start);
        }
    }

    /// <summary>
    /// Update用のFSM用
    /// </summary>
    /// <returns></returns>
    public Action FsmUpdate
    {
        get
        {
            return new Action(Update);
        }
    }

    /// <summary>
    /// Exit用のFSM用
    /// </summary>
    /// <returns></returns>
    public Action FsmExit
    {
        get
        {
            return new Action(End);
        }
    }

    /// <summary>
    /// ステート開始
    /// </summary>
    public virtual void Start()
    {
        // animatorでステートを変更する
        SetAnimatorState(state);
    }

    /// <summary>
    /// ステート更新処理
    /// </summary>
    public virtual void Update()
    {
    }

    /// <summary>
    /// ステート終了処理
    /// </summary>
    public virtual void End()
    {
    }

    /// <summary>
    /// アニメーターのステートを更新する
    /// </summary>
    /// <param name="state"></param>
    protected void SetAnimatorState(Character.State state)
    {
        // animatorでステートを変更する
        int animState = stateData.Animator.GetInteger("State");
        if (animState != (int)state)
        {
            stateData.Animator.SetInteger("State", (int)state);
            if (animState == (int)Character.State.Sleep)
            {
                stateData.Animator.SetTrigger("Reset");
            }
        }
    }
}
