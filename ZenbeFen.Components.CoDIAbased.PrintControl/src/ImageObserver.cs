/*
 * Extends the subscription-driven Observer so that each observed value is turned into a bitmap.
 * StartObserving hooks a handler to the base OnValueChanged event before the base subscribes, and
 * StopObserving removes it before the base unsubscribes. A LocalizedImageValue is resolved through
 * the plugin's GetImage by resource namespace and id, and the bitmap is passed to OnImageChanged
 * subscribers. Other values and failed lookups are only logged.
 */
using System.Drawing;
using CoDIA.BasicDataTypes;
using CoDIA.Infrastructure.Logging;
using ZenbeFen.Frameworks.GenericUI.GenericInterfaces.CustomControl;


namespace ZenbeFen.Components.CoDIAbased.PrintControl
{
    public class ImageObserver : Observer
    {
        #region Public API

        /// <summary>
        /// Occurs when the image has changed.
        /// </summary>
        public event ImageChangedDelegate OnImageChanged;
        public delegate void ImageChangedDelegate( Bitmap image );

        public ImageObserver( IPlugin plugin )
            : base( plugin )
        {
        }

        public override void StartObserving( string valueReference )
        {
            // Hooking in before base.StartObserving means the handler is already in place when the
            // subscription request goes out.
            OnValueChanged += ImageObserver_OnValueChanged;
            base.StartObserving( valueReference );
        }


        public override void StopObserving()
        {
            OnValueChanged -= ImageObserver_OnValueChanged;
            base.StopObserving();
        }

        #endregion


        #region Event handling

        void ImageObserver_OnValueChanged( CoDIAValue value )
        {
            LocalizedImageValue lValue = value as LocalizedImageValue;
            if (lValue != null)
            {
                // get the image from the resource
                Bitmap image = _Plugin.GetImage( lValue.Value.ResourceNamespace, lValue.Value.Id );
                // When GetImage returns null, the failure is logged and subscribers are never
                // called with a null bitmap.
                if (image != null)
                {
                    // update view
                    if (OnImageChanged != null)
                    {
                        OnImageChanged( image );
                    }
                }
                else
                {
                    Log.Error( this, "Getting image failed: " + lValue );
                }
            }
            else
            {
                Log.Error( this, "Image is no LocalizedImageValue: " + value );
            }
        }

        #endregion

    }
}
