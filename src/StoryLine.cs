/*
 * Loads the story stage table once from a JSON resource. For a given act and island it plays the
 * first matching stage's script as a tutorial hint; if no stage matches, nothing happens.
 */
using UnityEngine;
using utils;

static class StoryLine
{
    static StoryPhase[] _story;

    static void Load()
    {
        // Cached in a static field, so the resource is parsed at most once per process.
        if (_story == null)
        {
            var itemText = Resources.Load<TextAsset>("Tutorial/story");
            var node = JSONNode.Parse(itemText.text);
            var phases = node.GetArray("Stages");
            _story = new StoryPhase[phases.Count];
            for (var i = 0; i < phases.Count; i++)
            {
                _story[i] = new StoryPhase();
                _story[i].Name = phases[i].GetKey("Name");
                _story[i].Act = phases[i].GetInt("Act");
                _story[i].Island = phases[i].GetInt("Island");
            }
        }
    }

    public static void ShowStoryFor(int act, int island)
    {
        Load();
        for (var i = 0; i < _story.Length; i++)
        {
            if (_story[i].Island == island && _story[i].Act == act)
            {
                // The stage Name is also its file name under Tutorial/Story.
                var itemText = Resources.Load<TextAsset>("Tutorial/Story/" + _story[i].Name);
                Tutorial.Instance.RunTaskHint(itemText.text);
                break;
            }
        }
    }
}
