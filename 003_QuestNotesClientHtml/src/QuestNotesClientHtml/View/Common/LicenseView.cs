/*
 * Shows license icons for a LicenseData. The broadcast, fanfiction and reprint images are visible
 * only for types whose permission is Licensed, and the annotation marker shows when a message
 * exists. Refresh recomputes all four visibilities and runs on Loading; it can be called again to
 * re-read LicenseData. Clicking the control shows the message in a modal notification.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.Utility;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model;
using System;
namespace QuestNotesClientHtml.View.Common
{
    public class LicenseView : HtmlControlBase
    {
        #region Field

        private HtmlElement container;
        private Image imageBroadcast;
        private Image imageFanfiction;
        private Image imageReprint;
        private HtmlElement spanAnnotation;

        #endregion

        #region Property

        public LicenseData LicenseData { get; private set; }

        #endregion


        #region Contructor


        public LicenseView(LicenseData licenseData)
        {
            this.InitializeComponent();
            LicenseData = licenseData;
            this.container.Clicked += Container_Clicked;
            this.Loading += LicenseView_Loading;
        }

        void LicenseView_Loading(object sender, EventArgs e)
        {
            Refresh();
        }
        #endregion

        #region Private Method

        private Visibility IsVisible(LicenseType type)
        {
            // Any permission other than Licensed is passed to ToVisible as false.
            return (LicenseData.GetLicensePermission(type) == LicensePermissionType.Licensed).ToVisible();
        }

        public void Refresh()
        {
            imageBroadcast.Visibility = IsVisible(LicenseType.Broadcast);
            imageFanfiction.Visibility = IsVisible(LicenseType.Fanfiction);
            imageReprint.Visibility = IsVisible(LicenseType.Reprint);
            spanAnnotation.Visibility = (!string.IsNullOrEmpty(LicenseData.Message)).ToVisible();
        }

        void Container_Clicked(object sender, HtmlElementEventArgs e)
        {
            if (!string.IsNullOrEmpty(LicenseData.Message))
            {
                // The returned task is not awaited, so the click handler returns while the
                // notification is still showing.
                DependencyUtility.Current.ShowModalNotifyTaskAsync(LicenseData.Message);
            }
        }
        #endregion


        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
            this.imageBroadcast = this.FindElement<Image>("imageBroadcast");
            this.imageFanfiction = this.FindElement<Image>("imageFanfiction");
            this.imageReprint = this.FindElement<Image>("imageReprint");
            this.spanAnnotation = this.FindElement("spanAnnotation");
        } 
    }
}
