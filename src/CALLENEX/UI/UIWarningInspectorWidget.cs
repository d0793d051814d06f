/*
 * Inspector widget that shows a production status icon and message for non-storage constructions,
 * following changes to their status while the inspector is open.
 */
using CALLENEX.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using UniRx;

namespace CALLENEX.UI
{
    public class UIWarningInspectorWidget : UIBaseInspectorWidget
    {
        [SerializeField] Image _icon;
        [SerializeField] TextMeshProUGUI _textField;
        [SerializeField] Localize _localize;

        readonly CompositeDisposable _productionStatusMessageChangeObsrv = new CompositeDisposable();
        public override void Init(BaseConstruction baseConstruction)
        {
            // Storages return before subscribing and before base.Init.
            if (DataManager.Constructions.Storages.Contains(baseConstruction.Config))
            {
                return;
            }

            // ObserveEveryValueChanged checks the value each frame and pushes it at once and on
            // every change; the subscription lives until OnInspectorClose.
            baseConstruction.ProductionStatusMessage
                .ObserveEveryValueChanged(x => x.Value)
                .Subscribe(SetStatus)
                .AddTo(_productionStatusMessageChangeObsrv);

            base.Init(baseConstruction);
        }

        void SetStatus(ProductionStatusMessageType messageType)
        {
            _icon.enabled = messageType != ProductionStatusMessageType.Normal;
            _textField.enabled = messageType != ProductionStatusMessageType.Normal;
            
            var statusTerm = DataManager.GetStatusMessageConfig(messageType);
            // Without a config for this status only visibility changes; the previous icon and term
            // stay.
            if (statusTerm == null)
            {
                return;
            }

            _icon.sprite = statusTerm.Icon;
            _localize.Term = statusTerm.LocTerm();
        }

        public override void OnInspectorClose()
        {
            _productionStatusMessageChangeObsrv?.Clear();
            base.OnInspectorClose();
        }
    }
}
