/*
 * Picks one of twelve fixed names at random; with isMyName true it also shows it in the name
 * field.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameScript : MonoBehaviour
{
    public Text nameText;

    private string[] names = { "Ann", "Bob", "Cleo", "Dara", "Emil", "Fay", "Gus", "Hana", "Ivo", "Juno", "Kai", "Lena" };

    public string getRandomName(bool isMyName)
    {
        string randomName = names[Random.Range(0, names.Length)];
        if (isMyName)
        {
            nameText.text = randomName;
        }
        return randomName;
    }
}
