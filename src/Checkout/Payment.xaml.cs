/*
 * Shows the payment web page for the current limousine booking and watches each loaded page for a
 * success marker in its HTML. Navigation events keep the URL label in step with the web view.
 * After each completed load, the page body is read through JavaScript; if the marker is found, the
 * booking is marked completed and the bottom button turns green. That button closes the page once
 * payment is done, or, after confirmation, cancels the reservation and then closes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IxnoDex.Models;

namespace IxnoDex.Checkout
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Payment : ContentPage
    {
        private MultiLangText Lang;

        private TimeSpan TimeLimit;

        /// <summary>
        /// Reads and writes the shared LimousineBookingInfo.Current, so other code using Current
        /// sees the same booking.
        /// </summary>
        public LimousineBookingInfo LimoBookingInfo { get => LimousineBookingInfo.Current; set => LimousineBookingInfo.Current = value; }

        public Payment()
        {
            InitializeComponent();
            Lang = new MultiLangText();
            Lang.Add("Quay lại trước", "Go Back");
            Lang.Add("Đặt vé mới", "Book new ticket");
            Lang.Add("Thanh toán", "Payment");
            Lang.Add("Thanh toán trước hạn: ", "Finish before time limit: ");
            Lang.Add("Bạn có chắc muốn đóng cửa sổ thanh toán không?", "Are you sure to close the payment screen?");
            Lang.Add("Có", "Yes");
            Lang.Add("Không", "No");
            Lang.Add("Đang đóng", "Closing");
            // Texts are fetched by the order they were added, so Get(2) is the third pair;
            // reordering the Add calls changes every label.
            Title = Lang.Get(2);

            CancelBottomButton.Text = Lang.Get(0);
            timeLimitLabel.Text = Lang.Get(3);
            ClosingMessage.Text = Lang.Get(7);
        }

        private void UpdateCountDown()
        {
            // Parts are not zero-padded, so 5 minutes 7 seconds shows as "5:7".
            countDownLabel.Text = TimeLimit.Minutes + ":" + TimeLimit.Seconds;
        }

        protected override void OnAppearing()
        {
            MainUrl.Text = LimoBookingInfo.PaymentUrl;
            MainWebView.Source = LimoBookingInfo.PaymentUrl;

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the back press, leaving the bottom button as the way out.
            return true;
        }

        private async void MainWebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            MainUrl.Text = e.Url;
            await MainWebView.EvaluateJavaScriptAsync("document.body.innerHTML");
            await checkCompletion();
        }

        private void MainWebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            MainUrl.Text = e.Url;
        }

        private async void CancelBottomButton_Clicked(object sender, EventArgs e)
        {
            // Re-checks the page first so a payment finished after the last load is not cancelled.
            bool isTicketPaid = await checkCompletion();
            if (!(isTicketPaid))
            {
                if (await this.DisplayAlert(Lang.Get(0), Lang.Get(4), Lang.Get(5), Lang.Get(6)))
                {
                    MainWebView.IsVisible = false;
                    CancelBottomButton.IsVisible = false;
                    PrepareActivity.IsRunning = true;
                    ClosingStack.IsVisible = true;
                    await ApiClient.CancelLimoTicket(LimoBookingInfo.TicketInfo.ApiReserveId, 1);
                    LimoBookingInfo.TicketInfo = null;
                    await Navigation.PopModalAsync();
                }
            }
            else
            {
                await Navigation.PopModalAsync();
            }
        }

        private async System.Threading.Tasks.Task<bool> checkCompletion()
        {
            string str = await MainWebView.EvaluateJavaScriptAsync("document.body.innerHTML");
            // The search text holds backslash-escaped quotes, so it matches only when the returned
            // HTML keeps its quotes escaped.
            if ((string.IsNullOrWhiteSpace(str) == false) && str.Contains("name=\\\"ixnodex\\\" value=\\\"success\\\""))
            {
                LimoBookingInfo.IsCompleted = true;
                CancelBottomButton.BackgroundColor = Color.Green;
                CancelBottomButton.Text = Lang.Get(1);
                return true;
            }

            return false;
        }
    }
}
