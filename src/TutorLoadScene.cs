/*
 * Tutorial step that loads a named scene, unless that scene is already active. It completes once
 * the active scene's name matches. Both names are lowercased before they are compared.
 */
using UnityEngine.SceneManagement;
using utils;

class TutorLoadScene : TutorAction
{
    private string _sceneName;
    private bool _finished;

    public TutorLoadScene(JSONNode node)
    {
        _sceneName = node.GetKey("Scene");
        // Lowercasing here matches the lowercased active-scene names used in DoStart and DoUpdate.
        _sceneName = _sceneName.ToLowerInvariant();
    }

    public override void DoStart()
    {
        string curName = SceneManager.GetActiveScene().name.ToLowerInvariant();
        if (curName != _sceneName)
        {
            // For comics names, the full name is passed to Helper.Parse for ComicsGui. _sceneName
            // is then rewritten to "comics" so DoUpdate matches the loaded "Comics" scene.
            if (_sceneName.StartsWith("comics"))
            {
                ComicsGui.Comics = Helper.Parse(_sceneName);
                _sceneName = "comics";
                Helper.LoadScene("Comics");
            }
            else
            {
                // "battle" is mapped to the arena_adv scene.
                if (_sceneName == "battle")
                {
                    _sceneName = "arena_adv";
                }
                Helper.LoadScene(_sceneName);
            }
        }
    }

    public override bool IsFinished()
    {
        return _finished;
    }

    public override void DoUpdate()
    {
        string curName = SceneManager.GetActiveScene().name.ToLowerInvariant();
        // A prefix match also counts; for example, target "island" is satisfied by an active scene
        // "island2".
        _finished = curName == _sceneName || curName.StartsWith(_sceneName);
    }
}
