/*
 * Collects the customer's name, phone and email, shows the trip total and card surcharges, and
 * turns a button tap into a reserved ticket plus a payment transaction. All booking state lives in
 * the static LimousineBookingInfo.Current, reached through BookingInfo, so values written here are
 * shared with any other code using it. OnAppearing loads the card fees into cardFee, which
 * Payment_Clicked later adds to the charged amount. A tap validates input, cancels any earlier
 * reservation, books the seats, creates the transaction and then opens the Payment page modally.
 */
namespace IxnoDex.Checkout
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using IxnoDex.Models;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerDetail : ContentPage
    {
        /// <summary>
        /// Vietnamese and English string pairs; the constructor calls BuildMessages before its
        /// first Lang.Get for that reason.
        /// </summary>
        public MultiLangText Lang;
        /// <summary>
        /// Null until GetCardFee returns in OnAppearing; Payment_Clicked treats null as no
        /// surcharge.
        /// </summary>
        private CardFeeResponse cardFee;

        /// <summary>
        /// Wraps the static LimousineBookingInfo.Current, so every instance of this page reads and
        /// replaces the same booking.
        /// </summary>
        public LimousineBookingInfo BookingInfo
        {
            get
            {
                return LimousineBookingInfo.Current;
            }
            set
            {
                LimousineBookingInfo.Current = value;
            }
        }

        public CustomerDetail()
        {
            this.InitializeComponent();

            this.CustomerDetailsOverlayBox.BackgroundColor = Color.FromRgba(0, 0, 0, 0.45);
            this.ConfirmOverlayBox.BackgroundColor = Color.FromRgba(0, 0, 0, 0.45);

            this.CustomerDetailsOverlayBox.HasShadow = false;
            this.ConfirmOverlayBox.HasShadow = false;

            BuildMessages();
            this.Title = Lang.Get(0);
            this.CustomerInfoLabel.Text = Lang.Get(1);
            this.FullName.Placeholder = Lang.Get(2);
            this.PhoneNumber.Placeholder = Lang.Get(3);
            this.DomesticPayment.Text = Lang.Get(6);
            this.InternationalPayment.Text = Lang.Get(7);
        }

        /// <summary>
        /// The indices used in this class follow this Add order: 5 is the "Total price: " prefix, 6
        /// and 7 the card buttons, 8 the missing-contact message, so inserting a line shifts every
        /// later index.
        /// </summary>
        private void BuildMessages()
        {
            Lang = new MultiLangText();
            Lang.Add("Thông tin thanh toán", "Payment Information");
            Lang.Add("Thông tin liên lạc", "Contact information");
            Lang.Add("Họ tên*", "Full name*");
            Lang.Add("Số điện thoại*", "Telephone*");
            Lang.Add("Email*", "Email*");
            Lang.Add("Tổng tiền: ", "Total price: ");
            Lang.Add("Thanh toán bằng thẻ nội địa", "Pay with Domestic Card");
            Lang.Add("Thanh toán bằng thẻ quốc tế", "Pay with International Card");
            Lang.Add("Xin hãy nhập đầy đủ thông tin liên lạc", "Please input all the contact information");
        }

        /// <summary>
        /// Runs on each appearance, so returning to this page recomputes the total and fee labels.
        /// </summary>
        protected override async void OnAppearing()
        {
            if (BookingInfo.IsCompleted)
            {
                await Navigation.PopToRootAsync();
            }

            this.TotalValueLabel.Text = Lang.Get(5) + BookingInfo.CalculatePrice().ToString("n0");

            cardFee = await ApiClient.GetCardFee();

            this.DomesticPayment.Text = Lang.Get(6);
            // Fees are scaled by 1000 for display and for charging; for example, DomesticFee 2.5
            // shows " (+2,500)" with n0 grouping. A fee of zero or less leaves the label plain.
            if (cardFee.DomesticFee > 0)
            {
                this.DomesticPayment.Text += " (+" + (cardFee.DomesticFee * 1000).ToString("n0") + ")";
            }
            this.InternationalPayment.Text = Lang.Get(7);
            if (cardFee.InternationalFee > 0)
            {
                this.InternationalPayment.Text += " (+" + (cardFee.InternationalFee * 1000).ToString("n0") + ")";
            }
        }

        /// <summary>
        /// Both buttons share this handler; ClassId "international" selects payment type 2, any
        /// other value type 1.
        /// </summary>
        protected async void Payment_Clicked(object sender, EventArgs e)
        {
            // Hides both buttons while the awaits below run, so a second tap cannot start a
            // parallel booking; each early return calls enableButton to restore them.
            this.disableButton();
            int paymentType = ((Button)sender).ClassId == "international" ? 2 : 1;

            if (string.IsNullOrWhiteSpace(this.EmailAddress.Text) ||
                string.IsNullOrWhiteSpace(this.PhoneNumber.Text) ||
                string.IsNullOrWhiteSpace(this.FullName.Text)
            )
            {
                await DisplayAlert("Lỗi", Lang.Get(8), "Ok");
                this.enableButton();
                return;
            }

            decimal extra = 0;
            if (cardFee != null)
            {
                extra = cardFee.DomesticFee;
                if (paymentType == 2)
                {
                    extra = cardFee.InternationalFee;
                }
            }

            CustomerInfo customer = new CustomerInfo()
            {
                Email = this.EmailAddress.Text,
                FullName = this.FullName.Text,
                PhoneNumber = this.PhoneNumber.Text
            };
            BookingInfo.CustomerInfo = customer;

            // A ticket kept from an earlier attempt is cancelled (code 4) and cleared before
            // booking again, so repeated taps do not leave two reservations.
            if (BookingInfo.TicketInfo != null)
            {
                await ApiClient.CancelLimoTicket(BookingInfo.TicketInfo.ApiReserveId, 4); // cancel lại
                BookingInfo.TicketInfo = null;
            }

            // Comma-joins VipSeats; an empty list yields an empty string.
            string vipSeatStr = string.Empty;
            for (int i=0; i<BookingInfo.VipSeats.Count; i++)
            {
                if (i > 0)
                {
                    vipSeatStr += ",";
                }
                vipSeatStr += BookingInfo.VipSeats[i];
            }

            // Builds "seat:name" pairs joined by commas, renaming seat "5A" to "10" and "6A" to
            // "11"; seats 5A and 3 named n1 and n2 give "10:n1,3:n2".
            string namesStr = string.Empty;
            for (int i = 0; i < BookingInfo.Names.Count; i++)
            {
                if (i > 0)
                {
                    namesStr += ",";
                }
                string seatNo = BookingInfo.Names[i].SeatNo;
                if (seatNo == "5A")
                {
                    seatNo = "10";
                }
                else if(seatNo=="6A")
                {
                    seatNo = "11";
                }
                namesStr += seatNo + ":" + BookingInfo.Names[i].Name;
            }

            // Same format and renaming, limited to passengers with IsPickUp set.
            string pickNamesStr = string.Empty;
            List<LimousineSeat> pickSeats = BookingInfo.Names.Where(n => n.IsPickUp).ToList();
            for (int i = 0; i < pickSeats.Count; i++)
            {
                if (i > 0)
                {
                    pickNamesStr += ",";
                }
                string seatNo = pickSeats[i].SeatNo;
                if (seatNo == "5A")
                {
                    seatNo = "10";
                }
                else if (seatNo == "6A")
                {
                    seatNo = "11";
                }
                pickNamesStr += seatNo + ":" + pickSeats[i].Name;
            }
            
            BookingLimousineTicketResponse bookingResponse = await ApiClient.BookingLimousineTicket(
                BookingInfo.ShiftId,
                BookingInfo.StartDate,
                BookingInfo.SeatsString(),
                vipSeatStr, namesStr,
                BookingInfo.CustomerInfo.PhoneNumber, pickNamesStr,
                BookingInfo.CustomerInfo.Email,
                BookingInfo.PickPoint.Key,
                BookingInfo.DropPoint.Key,
                BookingInfo.RouterId.ToString(),
                false
            );
            // Storing the ticket lets a later retry cancel it at the step above.
            if (bookingResponse.Status)
            {
                BookingInfo.TicketInfo = bookingResponse.TicketInfomations;
            }
            else
            {
                await DisplayAlert("Lỗi", bookingResponse.Message, "Ok");
                this.enableButton();
                return;
            }

            // Charges the booked TotalPrice plus the scaled fee: TotalPrice 500,000 with
            // InternationalFee 10 gives 510,000.
            TransactionResponse transactionInfo = await ApiClient.CreateTransactionInfo(
                paymentType, BookingInfo.TicketInfo.TranId,
                BookingInfo.TicketInfo.TotalPrice + (extra * 1000),
                BookingInfo.CustomerInfo.Email, BookingInfo.CustomerInfo.FullName,
                BookingInfo.CustomerInfo.PhoneNumber,
                "", "", ""
            );
            // A blank id or "0" counts as failure; the server's text then arrives in PaymentLink
            // and is shown as the error.
            if (!string.IsNullOrWhiteSpace(transactionInfo.TransactionId) && transactionInfo.TransactionId != "0")
            {
                BookingInfo.TransactionId = transactionInfo.TransactionId;
                BookingInfo.PaymentUrl = transactionInfo.PaymentLink;
            }
            else
            {
                await DisplayAlert("Lỗi", transactionInfo.PaymentLink, "Ok");
                this.enableButton();
                return;
            }

            Payment payment = new Payment();
            await Navigation.PushModalAsync(payment);

            // Reached once the modal push finishes, so the buttons are visible again when the user
            // comes back.
            this.enableButton();
        }

        /// <summary>
        /// Swaps both payment buttons for the running activity indicator; enableButton reverses
        /// exactly these four settings.
        /// </summary>
        private void disableButton()
        {
            this.PrepareActivity.IsVisible = true;
            this.PrepareActivity.IsRunning = true;
            this.DomesticPayment.IsVisible = false;
            this.InternationalPayment.IsVisible = false;
        }

        private void enableButton()
        {
            this.PrepareActivity.IsVisible = false;
            this.PrepareActivity.IsRunning = false;
            this.DomesticPayment.IsVisible = true;
            this.InternationalPayment.IsVisible = true;
        }
    }
}
