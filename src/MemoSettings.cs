/*
 * Holds the default names for the three memo tabs as static read-only strings. The class carries
 * no instance state.
 */
using System;
using UnityEngine;

[Serializable]
public class MemoSettings
{
	//==初期値 ============================================================

	public static readonly string tab1NameInitialValue = "お買い物";
	public static readonly string tab2NameInitialValue = "やること";
	public static readonly string tab3NameInitialValue = "その他";
}
