/*
 * Wraps an Input System actions asset as a persistent singleton. Awake finds the mouse press,
 * mouse position, Shift, Alt and Q actions in one action map by their configured names and wires
 * them to events and flags. Mouse press and release become OnMousePressed and OnMouseReleased, and
 * the pointer position is cached in MousePosition. QuitPressed fires when Q is performed while
 * Shift and Alt are both held.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Events;

/// <summary>
/// Объект, ссылающийся на InputSystem
/// </summary>
public class InputHandler : Singleton<InputHandler>
{
    [Header("Player Controls Asset")]
    [SerializeField] private InputActionAsset _playerControls;

    [Header("Action Map Names")]
    [SerializeField] private string _playerActionMapName = "Player";

    [Header("Action Names")]
    [SerializeField] private string _mousePressed = "MousePressed";
    [SerializeField] private string _mousePosition = "MousePosition";
    [SerializeField] private string _shift = "Shift";
    [SerializeField] private string _alt = "Alt";
    [SerializeField] private string _quit = "Q";

    private InputAction _mousePressedAction;
    private InputAction _mousePositionAction;

    private InputAction _shiftAction;
    private InputAction _altAction;
    private InputAction _quitAction;

    public Vector2 MousePosition { get; private set; }

    public UnityEvent OnMousePressed;
    public UnityEvent OnMouseReleased;

    public UnityEvent QuitPressed;

    bool _shiftHolding;
    bool _altHolding;

    private void Awake()
    {

        // The base Awake keeps the first instance across scene loads and destroys later copies.
        base.Awake();

        // A copy that the base Awake destroys stays disabled and wires nothing, so only the kept
        // instance handles and enables the actions of the shared asset.
        if (Instance != this)
        {
            enabled = false;
            return;
        }

        // FindActionMap and FindAction return null for a name that is not in the asset, which
        // makes the subscriptions below fail, so the serialized names must match the asset.
        _mousePressedAction = _playerControls.FindActionMap(_playerActionMapName).FindAction(_mousePressed);
        _mousePositionAction = _playerControls.FindActionMap(_playerActionMapName).FindAction(_mousePosition);
        _shiftAction = _playerControls.FindActionMap(_playerActionMapName).FindAction(_shift);
        _altAction = _playerControls.FindActionMap(_playerActionMapName).FindAction(_alt);
        _quitAction = _playerControls.FindActionMap(_playerActionMapName).FindAction(_quit);

        RegisterInputActions();
    }

    //Привязка методов к нажатию кнопок
    void RegisterInputActions()
    {
        //Привязка методов к событию нажатия кнопки
        _mousePressedAction.performed += context => OnMousePressed.Invoke();
        _mousePressedAction.canceled += context => OnMouseReleased.Invoke();

        // Position is read only when the action performs, so MousePosition keeps the last
        // reported value between moves.
        _mousePositionAction.performed += context => MousePosition = context.ReadValue<Vector2>();

        _shiftAction.performed += context => { _shiftHolding = true; };
        _shiftAction.canceled += context => { _shiftHolding = false; };

        _altAction.performed += context => { _altHolding = true; };
        _altAction.canceled += context => { _altHolding = false; };


        _quitAction.performed += QuitTriggered;
    }

    void QuitTriggered(InputAction.CallbackContext context)
    {
        // Shift and Alt are tracked by their own performed and canceled flags, so key order does
        // not matter as long as both are down when Q performs.
        if (_shiftHolding && _altHolding)
        {
            QuitPressed.Invoke();
        }
    }

    private void OnEnable()
    {
        _mousePressedAction.Enable();
        _mousePositionAction.Enable();
        _shiftAction.Enable();
        _altAction.Enable();
        _quitAction.Enable();
    }

    private void OnDisable()
    {
        _mousePressedAction.Disable();
        _mousePositionAction.Disable();
        _shiftAction.Disable();
        _altAction.Disable();
        _quitAction.Disable();
    }
}
