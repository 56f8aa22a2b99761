/*
 * Turns each logged exception into a dialog that shows the message and stack trace and offers to
 * continue or quit.
 */
using UnityEngine;
using UnityEngine.Assertions;


public class ErrorSystem : MonoBehaviour
{

    /// <summary>
    /// エラーダイアログ表示中か
    /// </summary>
	public bool IsErrorDialog { get; private set; } = false;


    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps the handler from firing while the
        // component is disabled or destroyed.
        Application.logMessageReceived += HandleException;
    }


    void OnDisable()
    {
        Application.logMessageReceived -= HandleException;
    }


    private void HandleException(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception)
        {
            // The flag blocks a second dialog while one is open, so exceptions logged before the
            // user chooses are dropped rather than stacked.
            if (SingletonMono<DialogSystem>.Instance != null && !IsErrorDialog)
            {
                IsErrorDialog = true;

                SingletonMono<DialogSystem>.Instance.Show
                (
                    new string[]{ condition, stackTrace },
                    new string[]{ "続ける", "終了" },
                    (v) =>
                    {
                        IsErrorDialog = false;

                        // Index 1 is the second button, quit; continuing only clears the flag.
                        if (v == 1)
                        {
                            Application.Quit();
                        }
                    },
                    DialogSystem.Layout.TitleContent,
                    -1
                );
            }
        }
    }

}
