/*
 * A withdraw panel that shows the local user name and balance and sends a display event. The price
 * buttons act as a single-choice group, while withdraw and records only pop fixed native alert
 * messages.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WithdrawViewController : MonoBehaviour
{
    public List<GameObject> selects;
    public TextMeshProUGUI username;
    public TextMeshProUGUI tip;

    void OnEnable()
    {
        username.text = "用户 " + GameManager.LocalUserName;
        tip.text = string.Format("当前账户余额: {0}元", Main.Balance);
        NativeMethods.Event("withdraw_display");
    }

    public void HandleOnClickPrice(Button button)
    {
        // Hides every listed option's marker and then shows the clicked one's; passing true lets
        // GetComponentInChildren find markers that are inactive.
        selects.ForEach(obj => obj.GetComponentInChildren<UEvent>(true).Unselect());
        button.GetComponentInChildren<UEvent>(true).Select();
    }

    public void HandleOnClickWithdraw()
    {
        NativeMethods.Alter("余额未达到提现要求，请再接再厉噢~");
    }

    public void HandleOnClickClose()
    {
        FindObjectOfType<GameViewController>().ClosePanel();
    }

    public void HandleOnClickRecords()
    {
        NativeMethods.Alter("暂无记录");
    }
}
