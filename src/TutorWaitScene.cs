/*
 * Finishes once the active scene's name equals or starts with the configured Scene value.
 */
using UnityEngine.SceneManagement;
using utils;

class TutorWaitScene : TutorAction
{
    private readonly string _scene;
    private bool _finished;

    public TutorWaitScene(JSONNode node)
    {
        _scene = node.GetKey("Scene", string.Empty);
    }

    public override bool IsFinished()
    {
        return _finished;
    }
    
    public override void DoUpdate()
    {
        // An empty Scene value matches any scene, so the step finishes on its first update.
        _finished = SceneManager.GetActiveScene().name == _scene || SceneManager.GetActiveScene().name.StartsWith(_scene);
    }
}
