// The start: registers scene1, loads it and runs the engine stand-in's loop. Scene1 builds in code
// what the editor's scene holds, with blank placeholder sprites named after their fields.
using UnityEngine;

public static class Scene1
{
    static void Main()
    {
        // LoadLevel only records the name, and the scene is built by the following Step, which
        // looks the builder up in Engine.Scenes, so it must be registered first.
        Engine.Scenes["scene1"] = Build;
        Application.LoadLevel("scene1");
        Engine.Run();
    }

    public static void Build()
    {
        GameObject ui = new GameObject("UIManager");
        UIManager uiManager = ui.AddComponent<UIManager>();
        uiManager.LeftEffect = Child(ui, "LeftEffect", true);
        uiManager.RightEffect = Child(ui, "RightEffect", true);
        uiManager.BLACKWIN = Child(ui, "BLACKWIN", false);
        uiManager.WHITEWIN = Child(ui, "WHITEWIN", false);
        uiManager.FinCheck = Child(ui, "FinCheck", false);
        uiManager.StartMark = Child(ui, "StartMark", true);
        uiManager.DRAW = Child(ui, "DRAW", false);
        uiManager.ReSetMark = Child(ui, "ReSetMark", false);
        // Entry i of NumberSpriteList is the sprite for digit i, so the three readouts below start
        // on entry 0.
        for (int i = 0; i < 10; ++i)
            uiManager.NumberSpriteList.Add(new Sprite(i.ToString()));
        foreach (string digit in new[] { "hundreds", "tens", "ones" })
        {
            GameObject shown = Child(ui, digit, true);
            shown.GetComponent<SpriteRenderer>().sprite = uiManager.NumberSpriteList[0];
            uiManager.ShowNumOfStonesList.Add(shown);
        }
        uiManager.Dupl = new Sprite("Dupl");
        uiManager.SixMade = new Sprite("SixMade");
        uiManager.TimeOut = new Sprite("TimeOut");
        uiManager.OutOfRange = new Sprite("OutOfRange");
        uiManager.IndexWrong = new Sprite("IndexWrong");

        // AddComponent runs Awake at once, so GoManager.Instance already points at this object.
        // Both components get the UIManager's object, not the component itself.
        new GameObject("GoManager").AddComponent<GoManager>().UIManager = ui;
        new GameObject("SixGoServer").AddComponent<SixGoServer>().UIMANAGER = ui;
    }

    static GameObject Child(GameObject parent, string name, bool shown)
    {
        GameObject child = new GameObject(name);
        child.AddComponent<SpriteRenderer>();
        child.transform.SetParent(parent.transform);
        child.SetActive(shown);
        return child;
    }
}
