/*
 * Checks whether the user has enough coins or feathers for a price, optionally after a
 * confirmation dialog, and reports the outcome through events on a FundsData. A caller builds a
 * FundsData, subscribes to its events and passes it to CheckForFundAvailability. The request is
 * stored in the singleton so the dialog's OK and Cancel handlers can finish it, which means a new
 * request replaces any one still waiting. Food requests raise neither result event.
 */
namespace manager {
    public class AvailableFundsSpendingManager {
        private AvailableFundsSpendingManager () {
        }

        private static AvailableFundsSpendingManager instance = null;

        public static AvailableFundsSpendingManager getInstance () {
            if (instance == null) {
                instance = new AvailableFundsSpendingManager ();
            }
            return instance;
        }

        /// <summary>
        /// The next getInstance call builds a fresh manager with no stored request.
        /// </summary>
        public static void ClearInstance () {
            instance = null;
        }

        /// <summary>
        /// Carries one request's fund type and amount along with its three callbacks. Each On*
        /// helper raises its event only when a listener is attached.
        /// </summary>
        public class FundsData {
            public event AvailableFundsCheckListner hasSufficientFundsEvent;
            public event AvailableFundsCheckListner hasNoSufficientFundsEvent;
            public event AvailableFundsCheckListner confirmDialogCancelEvent;

            public Funds fundType;
            public int fundAmount;

            public FundsData (Funds fundType, int fundAmount) {
                this.fundType = fundType;
                this.fundAmount = fundAmount;
            }

            public void OnHasSufficientFundsEvent () {
                if (hasSufficientFundsEvent != null) {
                    hasSufficientFundsEvent ();
                }
            }

            public void OnHasNoSufficientFundsEvent (Funds fundType) {
                if (hasNoSufficientFundsEvent != null) {
                    switch (fundType) {
                        case Funds.FUND_TYPE_COIN:
                            break;
                        case Funds.FUND_TYPE_FEATHER:
                            break;
                        case Funds.FUND_TYPE_FOOD:
                            break;
                    }
                    hasNoSufficientFundsEvent ();
                }
            }

            public void OnConfirmDialogCancelEvent () {
                if (confirmDialogCancelEvent != null) {
                    confirmDialogCancelEvent ();
                }
            }
        }

        private FundsData fundsData;

        /// <summary>
        /// The dialog is shown only when asked for and the amount is above 0, so a zero or negative
        /// amount is checked immediately. The request is stored before either path so OkFunction
        /// can reuse it.
        /// </summary>
        public void CheckForFundAvailability (FundsData fundsData, bool showConfirmDialog) {
            this.fundsData = fundsData;

            if (showConfirmDialog && fundsData.fundAmount > 0) {
                AlertDialog alertDialog = new AlertDialog ();

                string confirmText = string.Empty;

                // A food request leaves the confirmation text empty.
                switch (fundsData.fundType) {
                    case Funds.FUND_TYPE_FEATHER:
                        confirmText = string.Format (StringsConstants.payFeather, fundsData.fundAmount);
                        break;
                    case Funds.FUND_TYPE_COIN:
                        confirmText = string.Format (StringsConstants.payCoin, fundsData.fundAmount);
                        break;
                    case Funds.FUND_TYPE_FOOD:
                        break;
                }
                DialogManager.GetInstance ().ShowAlertDialog (StringsConstants.empty, confirmText, StringsConstants.ok, StringsConstants.cancel, false, OkFunction, CancelFunction, null, false);
            } else {
                CheckForFundAvailability (fundsData.fundType, fundsData.fundAmount);
            }
        }

        /// <summary>
        /// Compares the balance with the amount inclusively. A feather balance of 30 against a cost
        /// of 30 raises the sufficient event, and 29 raises the insufficient one.
        /// </summary>
        private void CheckForFundAvailability (Funds fundType, int fundAmount) {

            fundsData.fundType = fundType;
            fundsData.fundAmount = fundAmount;

            switch (fundType) {
                case Funds.FUND_TYPE_FEATHER:
                    if (DataManager.GetInstanse ().userData.feather >= fundAmount) {
                        fundsData.OnHasSufficientFundsEvent ();
                    } else {
                        fundsData.OnHasNoSufficientFundsEvent (fundType);
                    }
                    break;
                case Funds.FUND_TYPE_COIN:
                    if (DataManager.GetInstanse ().userData.coin >= fundAmount) {
                        fundsData.OnHasSufficientFundsEvent ();
                    } else {
                        fundsData.OnHasNoSufficientFundsEvent (fundType);
                    }
                    break;
                case Funds.FUND_TYPE_FOOD:
                    break;
            }
        }

        /// <summary>
        /// The dialog is hidden first, so the result event fires after it has closed.
        /// </summary>
        public void OkFunction () {
            manager.DialogManager.GetInstance().HideAlertDialog();
            CheckForFundAvailability(fundsData.fundType, fundsData.fundAmount);
        }

        /// <summary>
        /// Cancelling raises only the cancel event; neither funds event fires.
        /// </summary>
        public void CancelFunction () {
            manager.DialogManager.GetInstance().HideAlertDialog();
            fundsData.OnConfirmDialogCancelEvent();
        }
    }
}
