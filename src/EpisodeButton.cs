/*
 * Drives an in-app purchase button for one product through a swappable state object. It subscribes
 * to the static StoreKitManager purchase, receipt and product-list events in Start and removes
 * them in OnDisable. Each handler logs the event and forwards it to the current State together
 * with this button. Clicks only set a flag, and Update hands that flag to the current state after
 * the state's own Update has run. States move the button on by calling ChangeState, and Init
 * starts the sequence.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Button))]
public class EpisodeButton : MonoBehaviour {

    private bool buttonClicked;
    public string productIdentifier = "002";
    private bool instantiatedFromCode = true;
    public Button backButton;

    // Event handling methods

    public interface State {
        /// <summary>
        /// Contract for each step of the purchase flow; every callback receives the owning button
        /// so a state can read its product, relabel it or call ChangeState.
        /// </summary>
        void EnterState(EpisodeButton eb);
        void LeaveState(EpisodeButton eb);
        void OnDisable(EpisodeButton eb);
        void productListReceived(EpisodeButton eb, List<StoreKitProduct> productList);
        void receiptValidationSuccessful(EpisodeButton eb);
        void receiptValidationFailed(EpisodeButton eb, string error);
        void purchaseFailed(EpisodeButton eb, string error);
        void purchaseCancelled(EpisodeButton eb, string error);
        void purchaseSuccessful(EpisodeButton eb, string productIdentifier, string receipt, int quantity);
        void Update(EpisodeButton eb);
        void OnButtonClicked(EpisodeButton eb);
    }

    void Awake () {
        // Starts in the do-nothing state so events and clicks that arrive before Init are ignored.
        mCurrentState = new EpisodeState.NullState();
    }

    void Start()
    {
        // add all the event listeners
        StoreKitManager.purchaseSuccessful += purchaseSuccessful;
        StoreKitManager.purchaseCancelled += purchaseCancelled;
        StoreKitManager.purchaseFailed += purchaseFailed;
        StoreKitManager.receiptValidationFailed += receiptValidationFailed;
        StoreKitManager.receiptValidationSuccessful += receiptValidationSuccessful;
        StoreKitManager.productListReceived += productListReceived;
    }

    public StoreKitProduct Product { get; private set; }
    private State mCurrentState = new EpisodeState.NullState();

    public void ChangeState(State newState) {
        // The old state is left before the new one is entered. An EnterState that itself calls
        // ChangeState, as Download and Init do, nests a second transition, and mCurrentState then
        // holds the innermost state.
        if (mCurrentState != null)
            mCurrentState.LeaveState(this);
        mCurrentState = newState;
        if (mCurrentState != null)
            mCurrentState.EnterState(this);
    }

    void OnButtonInit() {
        // Starts the state machine only when instantiatedFromCode is false; otherwise Init has to
        // be called directly.
        if(!instantiatedFromCode)
            Init();
    }

    public void Init()
    {
        ChangeState(new EpisodeState.Init());
    }

    void OnDisable()
    {
        // remove all the event handlers
        StoreKitManager.purchaseSuccessful -= purchaseSuccessful;
        StoreKitManager.purchaseCancelled -= purchaseCancelled;
        StoreKitManager.purchaseFailed -= purchaseFailed;
        StoreKitManager.receiptValidationFailed -= receiptValidationFailed;
        StoreKitManager.receiptValidationSuccessful -= receiptValidationSuccessful;
        StoreKitManager.productListReceived -= productListReceived;
        // Lets the current state react after the listeners have been removed.
        mCurrentState.OnDisable(this);
    }

    void productListReceived(List<StoreKitProduct> productList)
    {
        Debug.Log("total productsReceived: " + productList.Count);
        // When several entries share productIdentifier the last one wins; Product stays as it was
        // when none match, and it is set before the state sees the list.
        foreach (var productId in productList)
        {
            if (productId.productIdentifier == productIdentifier)
            {
                Product = productId;
            }
        }
        mCurrentState.productListReceived(this, productList);
    }

    void receiptValidationSuccessful()
    {
        Debug.Log("receipt validation successful");
        mCurrentState.receiptValidationSuccessful(this);
    }

    void receiptValidationFailed(string error)
    {
        Debug.Log("receipt validation failed with error: " + error);
        mCurrentState.receiptValidationFailed(this, error);
    }

    void purchaseFailed(string error)
    {
        Debug.Log("purchase failed with error: " + error);
        mCurrentState.purchaseFailed(this, error);
    }

    void purchaseCancelled(string error)
    {
        Debug.Log("purchase cancelled with error: " + error);
        mCurrentState.purchaseCancelled(this, error);
    }

    void purchaseSuccessful(string productIdentifier, string receipt, int quantity)
    {
        Debug.Log("purchased product: " + productIdentifier + ", quantity: " + quantity);
        mCurrentState.purchaseSuccessful(this, productIdentifier, receipt, quantity);
    }

    void Update()
    {
        mCurrentState.Update(this);
        // The flag is reset after dispatch, so each click is handled once, and several clicks
        // within one frame collapse into a single OnButtonClicked.
        if (buttonClicked) {
            mCurrentState.OnButtonClicked(this);
            buttonClicked = false;
        }
    }

    void OnButtonClicked() {
        buttonClicked = true;
    }
}
