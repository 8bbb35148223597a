/*
 * Construction scaffold that starts visible. ShowFinish swaps it for a finish effect and moves the
 * object to its grandparent. Update then destroys the whole object once _hideTimer seconds have
 * run out.
 */
using UnityEngine;
using UnityEngine.UI;

class ConstructionView : ExtMonoBeh
{
    [SerializeField] GameObject _lesa;
    [SerializeField] GameObject _finishFx;
    
    [SerializeField] float _hideTimer = 2.0f;
    
    void Awake()
    {
        // _lesa must be assigned, because it is used without a null check.
        _lesa.SetActive(true);
        if (_finishFx != null) _finishFx.SetActive(false);
    }
    
    void Update()
    {
        if (_finishFx != null && _finishFx.activeSelf)
        {
            _hideTimer -= Time.deltaTime;
            if (_hideTimer < 0)
            {
                _finishFx.SetActive(false);
                Destroy(gameObject);
            }
        }
    }
    
    public void ShowFinish()
    {
        if (_finishFx != null && _finishFx.activeSelf) return;
        
        _lesa.SetActive(false);
        if (_finishFx != null) _finishFx.SetActive(true);
        
        var current = transform;
        current.SetParent(current.parent.parent);
    }
}
