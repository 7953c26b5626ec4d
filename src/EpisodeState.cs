/*
 * Defines the states of the purchase button as classes deriving from NullState, which ignores
 * every event, so each state overrides only what it handles. The usual path is Init, Buy,
 * Purchasing, ValidatingReceipt, Download, Downloading and then Play, with failures and
 * cancellations returning to Buy. Init skips straight to Download when a saved transaction or the
 * save data shows the product is owned, and Download skips to Play when the content is already
 * downloaded. Each EnterState sets the button label and whether it can be pressed, and the back
 * button is disabled while a purchase or download is running.
 */
using UnityEngine;
using System.Collections.Generic;

public class EpisodeState {

    public class NullState : EpisodeButton.State {
        public virtual void EnterState(EpisodeButton eb) {
        }
        public virtual void LeaveState(EpisodeButton eb) {
        }
        public virtual void OnDisable(EpisodeButton eb) {
        }
        public virtual void productListReceived(EpisodeButton eb, List<StoreKitProduct> productList)
        {
        }
        public virtual void receiptValidationSuccessful(EpisodeButton eb)
        {
        }
        public virtual void receiptValidationFailed(EpisodeButton eb, string error)
        {
        }
        public virtual void purchaseFailed(EpisodeButton eb, string error)
        {
        }
        public virtual void purchaseCancelled(EpisodeButton eb, string error)
        {
        }
        public virtual void purchaseSuccessful(EpisodeButton eb, string productIdentifier, string receipt, int quantity)
        {
        }
        public virtual void Update(EpisodeButton eb) {
        }
        public virtual void OnButtonClicked(EpisodeButton eb) {
        }
    }

    public class Buy : NullState {
        public override void EnterState(EpisodeButton eb) {
            eb.GetComponent<Button>().textLabel.Text = "BUY";
            eb.GetComponent<Button>().SetEnabled(true);
        }
        /// <summary>
        /// Switching first puts Purchasing in place to receive the StoreKit result events; a
        /// quantity of one unit is requested.
        /// </summary>
        public override void OnButtonClicked(EpisodeButton eb) {
            eb.ChangeState(new Purchasing());
            eb.backButton.SetEnabled(false);
            StoreKitBinding.purchaseProduct(eb.productIdentifier, 1);
        }
    }

    public class Purchasing : NullState {
        public override void EnterState(EpisodeButton eb) {
            eb.GetComponent<Button>().textLabel.Text = "PURCHASING";
            eb.GetComponent<Button>().SetEnabled(false);
        }
        public override void purchaseFailed(EpisodeButton eb, string error)
        {
            eb.backButton.SetEnabled(true);
            eb.ChangeState(new Buy());
        }
        public override void purchaseCancelled(EpisodeButton eb, string error)
        {
            eb.backButton.SetEnabled(true);
            eb.ChangeState(new Buy());
        }
        /// <summary>
        /// The productIdentifier argument is not compared, so any successful purchase event moves
        /// this button to validation. The receipt is validated in sandbox mode when
        /// ConfigSwitcher.WIP.IsStoreKitRunningInSandBox is true.
        /// </summary>
        public override void purchaseSuccessful(EpisodeButton eb, string productIdentifier, string receipt, int quantity)
        {
            eb.ChangeState(new ValidatingReceipt());
            bool isDeviceInSandbox = ConfigSwitcher.WIP.IsStoreKitRunningInSandBox;
            StoreKitBinding.validateReceipt(receipt, isDeviceInSandbox);
        }
    }

    public class ValidatingReceipt : NullState {
        public override void EnterState(EpisodeButton eb) {
            eb.GetComponent<Button>().textLabel.Text = "VALIDATING";
            eb.GetComponent<Button>().SetEnabled(false);
        }
        /// <summary>
        /// Re-enables the back button on every exit, whether validation succeeded or failed.
        /// </summary>
        public override void LeaveState(EpisodeButton eb)
        {
            eb.backButton.SetEnabled(true);
        }
        public override void receiptValidationSuccessful(EpisodeButton eb)
        {
            eb.ChangeState(new Download());
        }
        public override void receiptValidationFailed(EpisodeButton eb, string error)
        {
            eb.ChangeState(new Buy());
        }
    }

    public class Download : NullState {
        public override void EnterState(EpisodeButton eb) {

            // Content that is already downloaded goes straight to Play without ever showing
            // DOWNLOAD.
            if (DLCContent.IsDownloaded(eb.productIdentifier)) {
                eb.ChangeState(new Play());
                return;
            }

            eb.GetComponent<Button>().textLabel.Text = "DOWNLOAD";
            eb.GetComponent<Button>().SetEnabled(true);
        }
        public override void OnButtonClicked(EpisodeButton eb) {
            eb.ChangeState(new Downloading());
        }
    }

    public class Downloading : NullState {
        private LoadingScreenWaitableObject waitable;
        private const string file = "DLC0";

        /// <summary>
        /// Always loads the bundle named DLC0, whatever productIdentifier the button has; Update
        /// polls the returned waitable each frame.
        /// </summary>
        public override void EnterState(EpisodeButton eb) {
            waitable = AssetLoader.LoadAssetBundle(file);

            eb.GetComponent<Button>().textLabel.Text = "DOWNLOADING";
            eb.GetComponent<Button>().SetEnabled(false);
            eb.backButton.SetEnabled(false);

            EtceteraBinding.showBezelActivityViewWithLabel(eb.GetComponent<Button>().textLabel.Text);
        }
        /// <summary>
        /// Runs when Update moves on to Play and on any other ChangeState away from here: it
        /// unloads the bundle, re-enables the back button and hides the activity view.
        /// </summary>
        public override void LeaveState(EpisodeButton eb) {
            AssetLoader.UnloadAssetBundle(file);
            eb.backButton.SetEnabled(true);
            EtceteraBinding.hideActivityView();
        }
        public override void OnButtonClicked(EpisodeButton eb) {
        }
        public override void Update(EpisodeButton eb) {
            if(waitable.IsDoneLoading()) {  
                eb.ChangeState(new Play());
            }
        }
    }

    public class Play : NullState {
        public override void EnterState(EpisodeButton eb) {
            eb.GetComponent<Button>().textLabel.Text = "PLAY";
            eb.GetComponent<Button>().SetEnabled(true);
        }
        public override void OnButtonClicked(EpisodeButton eb) {
            ProgressManager.SetCurrentEpisode(eb.productIdentifier);
        }
    }

    public class Init : NullState {
        /// <summary>
        /// Searches StoreKit's saved transactions for this button's identifier; a match counts as
        /// owned even when the save data says the content was never downloaded.
        /// </summary>
        static bool AlreadyPurchased(EpisodeButton eb)
        {
            var transactions = StoreKitBinding.getAllSavedTransactions();
            foreach (var transaction in transactions)
            {
                if (transaction.productIdentifier == eb.productIdentifier)
                {
                    return true;
                }
            }
            return false;
        }
        public override void EnterState(EpisodeButton eb) {
            // With no saved transaction, payments allowed and no product list received yet, no
            // branch runs and the button stays in Init until productListReceived arrives.
            if (AlreadyPurchased(eb) || DLCContent.IsDownloaded(eb.productIdentifier)) {
                eb.ChangeState(new Download());
            } else if (!StoreKitBinding.canMakePayments()) {
                eb.ChangeState(new CantMakePayment());
            } else if (eb.Product != null) {
                eb.ChangeState(new Buy());
            }
        }

        /// <summary>
        /// Goes to Buy if the received list contains this product and to ProductUnavailable
        /// otherwise; canMakePayments is not checked again here.
        /// </summary>
        public override void productListReceived(EpisodeButton eb, List<StoreKitProduct> productList) {
            foreach (var productId in productList)
            {
                if (productId.productIdentifier == eb.productIdentifier)
                {
                    eb.ChangeState(new Buy ());
                    return;
                }
            }
            eb.ChangeState(new ProductUnavailable ());
        }
    }

    public class CantMakePayment : NullState 
    {
        public override void EnterState(EpisodeButton eb) {
            eb.GetComponent<Button>().textLabel.Text = "CANTMAKEPAYMENT";
            eb.GetComponent<Button>().SetEnabled(false);
        }

        /// <summary>
        /// Polls every frame and restarts from Init once payments become allowed, so the ownership
        /// and product checks run again.
        /// </summary>
        public override void Update(EpisodeButton eb) {
            if ( StoreKitBinding.canMakePayments() )
            {
                eb.ChangeState(new Init());
            }
        }
    }

    public class WifiUnavailable : NullState {
        public override void EnterState(EpisodeButton eb) {
            eb.GetComponent<Button>().textLabel.Text = "WIFIUNAVAILABLE";
            eb.GetComponent<Button>().SetEnabled(false);
        }

        public override void Update(EpisodeButton eb) {
        }
    }

    public class ProductUnavailable : NullState {
        public override void EnterState(EpisodeButton eb) {
            // Only the label changes; the button keeps whatever enabled state the previous state
            // left behind.
            eb.GetComponent<Button>().textLabel.Text = "PRODUCTUNAVAILABLE";
        }
    }
}
