using UnityEngine;

public class FormatMoney : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Type 1 appends a currency unit and type 2 a coin unit. Any other type returns the literal
    /// "1" whatever the amount is.
    /// </summary>
    public static string FormatGameMoney(int type, float money)
    {
        string result = "1";
        if (type == 1)
        {
            result = money + "元";
        }
        else if (type == 2)
        {
            result = money + "金币";
        }

        return result;
    }
}
