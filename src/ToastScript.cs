using UnityEngine;
using UnityEngine.UI;


public class ToastScript : MonoBehaviour
{
    public Text toastText;

    void Start()
    {
      
    }

    //Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Only sets the text. ModalController shows and hides the toast.
    /// </summary>
    public void Show(string msg)
    {     
        toastText.text = msg;
    }

}
