/*
 * Shows a 39-seat layout for the shift in BookingInfo, lets the user pick free seats and keeps a
 * running price. The constructor builds the named button styles once. Each OnAppearing fetches
 * seat availability through MainRoutesApiClient.GetSeat and rebuilds the seat grid, with every
 * seat first drawn booked and disabled and then enabled if the server marks it available. Clicking
 * a seat toggles it in SelectedSeats, and CalculatePrice recomputes the total after each click,
 * after a meal toggle and at the end of loading. BookingInfo must be assigned before the page
 * appears, because OnAppearing and CalculatePrice read BookingInfo.SelectedShift.
 */
using IxnoDex.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxnoDex.BacNam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectSeats : ContentPage
    {
        /// <summary>
        /// Must be set by the caller before the page appears; its SelectedShift supplies the route,
        /// vehicle and dates for GetSeat and both unit prices.
        /// </summary>
        public MainRoutesBookingInfo BookingInfo;

        /// <summary>
        /// Seat list from the server; only entries with Available set change the grid, and each
        /// SeatId must be one of the 39 keys in SeatButtons or the lookup throws.
        /// </summary>
        public List<Seat> AllSeats;

        /// <summary>
        /// Filled by PrepareResource under the keys AvailableSeat, BookedSeat, SelectedSeat and WC;
        /// every other lookup relies on these exact strings.
        /// </summary>
        private Dictionary<string, Style> Styles;
        /// <summary>
        /// Maps seat numbers 1 to 39 to their buttons, so server results can restyle and enable the
        /// right button.
        /// </summary>
        private Dictionary<int, Button> SeatButtons;
        /// <summary>
        /// Seat numbers the user has chosen, rebuilt empty on each appearance, so earlier
        /// selections do not carry over.
        /// </summary>
        private List<int> SelectedSeats;
        /// <summary>
        /// Seat count times the unit price in effect, for example 3 seats at 150000 gives 450000.
        /// </summary>
        public decimal TotalValue;

        public SelectSeats()
        {
            InitializeComponent();

            PrepareResource();
        }

        private void PrepareResource()
        {
            Styles = new Dictionary<string, Style>();

            Style availableSeatStyle = new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = Button.BackgroundColorProperty, Value = Color.White  },
                    new Setter { Property = Button.BorderWidthProperty, Value = 0.5 },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.FromHex("#CCCCCC")}
                }
            };
            Styles.Add("AvailableSeat", availableSeatStyle);

            Style bookedSeatStyle = new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = Button.BackgroundColorProperty, Value = Color.Gray  },
                    new Setter { Property = Button.BorderWidthProperty, Value = 1 },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.FromHex("#CCCCCC")}
                }
            };
            Styles.Add("BookedSeat", bookedSeatStyle);

            Style selectedSeatStyle = new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = Button.BackgroundColorProperty, Value = Color.PaleVioletRed  },
                    new Setter { Property = Button.BorderWidthProperty, Value = 1 },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.FromHex("#CCCCCC")}
                }
            };
            Styles.Add("SelectedSeat", selectedSeatStyle);

            Style wcSeatStyle = new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = Button.BackgroundColorProperty, Value = Color.White  },
                    new Setter { Property = Button.BorderWidthProperty, Value = 0},
                    new Setter { Property = Button.BorderColorProperty, Value = Color.White}
                }
            };
            Styles.Add("WC", wcSeatStyle);
        }

        /// <summary>
        /// The unit price is PriceEat when the meal switch is on and Price otherwise; N0 formats
        /// both labels with no decimals and the current culture's digit grouping.
        /// </summary>
        private void CalculatePrice()
        {
            // tự động tính tiền
            if (IncludeMeal.IsToggled)
            {
                ItemPrice.Text = BookingInfo.SelectedShift.PriceEat.ToString("N0");
                TotalValue = SelectedSeats.Count * BookingInfo.SelectedShift.PriceEat;
            }
            else
            {
                ItemPrice.Text = BookingInfo.SelectedShift.Price.ToString("N0");
                TotalValue = SelectedSeats.Count * BookingInfo.SelectedShift.Price;
            }
            TotalValueLabel.Text = TotalValue.ToString("N0");
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Tính năng kèm ăn, nếu PriceEat == 0 => không cho kèm ăn
            if (BookingInfo.SelectedShift.PriceEat > 0)
            {
                IncludeMeal.IsVisible = true;
            }
            else
            {
                IncludeMeal.IsVisible = false;
                // Forcing the switch off makes CalculatePrice fall back to Price even if the
                // switch was left on at an earlier appearance.
                IncludeMeal.IsToggled = false;
            }

            SeatButtons = new Dictionary<int, Button>();
            SelectedSeats = new List<int>();

            LoadingSeatsAvailable.IsVisible = true;
            LoadingSeatsAvailable.IsRunning = true;
            // lấy những chỗ trống
            IxnoDex.Models.GetSeatResponse GetSeatResult = await IxnoDex.Models.MainRoutesApiClient.GetSeat(BookingInfo.SelectedShift.DepartureId, BookingInfo.SelectedShift.DestinationId, BookingInfo.SelectedShift.VehicleId, BookingInfo.SelectedShift.StartDate, BookingInfo.SelectedShift.Date);
            if (GetSeatResult.Status)
            {
                AllSeats = GetSeatResult.ListSeat;
            }
            else
            {
                AllSeats = new List<Models.Seat>();

                await DisplayAlert("Lỗi!", GetSeatResult.Message, "Ok");
                // Execution continues after the pop, so the grid is still built with an empty
                // AllSeats and every seat stays disabled.
                await Navigation.PopAsync(true);
            }

            // Controls added on an earlier appearance are removed; the XAML holds only the legend
            // labels and the two floor labels.
            foreach (View added in LegendsGrid.Children.OfType<Button>().ToList()) LegendsGrid.Children.Remove(added);
            foreach (View added in SeatsGrid.Children.Where(v => v is Button || (v as Label)?.Text == "WC").ToList()) SeatsGrid.Children.Remove(added);
            // These 20 by 20 swatches in row 0 show the three seat states.
            LegendsGrid.Children.Add(new Button() { Style = Styles["AvailableSeat"], HeightRequest = 20, WidthRequest = 20 }, 0, 0);
            LegendsGrid.Children.Add(new Button() { Style = Styles["BookedSeat"], HeightRequest = 20, WidthRequest = 20 }, 2, 0);
            LegendsGrid.Children.Add(new Button() { Style = Styles["SelectedSeat"], HeightRequest = 20, WidthRequest = 20 }, 4, 0);



            // hai hàng cuối có 10 ghế (1,2,...,8,9,10)
            List<int> SeatColumns = new List<int>() { 0, 2, 4, 6, 8,10 };
            // first seat of each column
            List<int> ColumnFirstSeat = new List<int>() { 1, 0, 15, 0, 27, 0, 8, 0, 21, 0, 33 };

            bool WCAdded = false;
            // Seats go only in the even columns listed in SeatColumns, in grid rows 1 to 6. Odd
            // columns 1, 3, 7 and 9 get only the single seats added after the loop, and column 5
            // stays empty.
            for (int Column = 0; Column < 11; Column++)
            {
                if (SeatColumns.Contains(Column))
                {
                    // Each run starts at ColumnFirstSeat[Column] and counts up one per row.
                    // Column 0 holds 1–6, column 6 holds 8–13, and column 10 holds 33–38.
                    int CurrentSeat = ColumnFirstSeat[Column];

                    for (int Row = 0; Row < 6; Row++)
                    {
                        // Trace for column 4, which starts at 27: rows 1 and 2 get 27 and 28. Row
                        // 3 gets the WC label, and the decrement cancels the increment below, so
                        // row 4 gets 29 and rows 5 and 6 get 30 and 31. That is why 32 is placed
                        // by hand. The flag stops the label from being added again, since
                        // CurrentSeat is still 29 at the next check.
                        if (CurrentSeat == 29 && WCAdded == false)
                        {
                            SeatsGrid.Children.Add(new Label() { Text = "WC" }, Column, Row + 1);
                            CurrentSeat--;

                            WCAdded = true;
                        }
                        else
                        {
                            // Every seat starts booked-styled and disabled. A disabled button
                            // raises no Clicked event, so only seats the server reports as
                            // available can be selected.
                            Button SeatButton = new Button()
                            {
                                Style = Styles["BookedSeat"],
                                CommandParameter = CurrentSeat,

                                IsEnabled = false,
                            };
                            SeatButton.Clicked += SeatClicked_Clicked;
                            SeatsGrid.Children.Add(SeatButton, Column, Row + 1);

                            SeatButtons.Add(CurrentSeat, SeatButton);
                        }
                        CurrentSeat++;
                    }
                }
            }

            // xử lý 4 ghế còn lại
            Button Seat7 = new Button()
            {
                Style = Styles["BookedSeat"],
                CommandParameter = 7,

                IsEnabled = false,
            };
            Seat7.Clicked += SeatClicked_Clicked;
            SeatButtons.Add(7, Seat7);
            SeatsGrid.Children.Add(Seat7, 1, 6);

            Button Seat32 = new Button()
            {
                Style = Styles["BookedSeat"],
                CommandParameter = 32,

                IsEnabled = false,
            };
            Seat32.Clicked += SeatClicked_Clicked;
            SeatButtons.Add(32, Seat32);
            SeatsGrid.Children.Add(Seat32, 3, 6);

            Button Seat14 = new Button()
            {
                Style = Styles["BookedSeat"],
                CommandParameter = 14,

                IsEnabled = false,
            };
            Seat14.Clicked += SeatClicked_Clicked;
            SeatButtons.Add(14, Seat14);
            SeatsGrid.Children.Add(Seat14, 7, 6);

            Button Seat39 = new Button()
            {
                Style = Styles["BookedSeat"],
                CommandParameter = 39,

                IsEnabled = false,
            };
            Seat39.Clicked += SeatClicked_Clicked;
            SeatButtons.Add(39, Seat39);
            SeatsGrid.Children.Add(Seat39, 9, 6);

            foreach (IxnoDex.Models.Seat seat in AllSeats)
            {
                // Unavailable seats and seats missing from the response keep the booked style and
                // stay disabled.
                if (seat.Available)
                {
                    SeatButtons[seat.SeatId].Style = Styles["AvailableSeat"];
                    SeatButtons[seat.SeatId].IsEnabled = true;
                }
            }

            // Runs after the grid is built, so the total starts at zero for the fresh empty
            // selection while the unit price label is already filled.
            CalculatePrice();
            LoadingSeatsAvailable.IsVisible = false;
            LoadingSeatsAvailable.IsRunning = false;
        }

        private void SeatClicked_Clicked(object sender, EventArgs e)
        {
            Button SeatButton = ((Button)sender);
            // The unboxing cast works because every button was given an int CommandParameter.
            int SeatNumber = (int)SeatButton.CommandParameter;

            // A second click on a selected seat deselects it and restores the available style, so
            // the list never holds a seat twice.
            if (SelectedSeats.Contains(SeatNumber))
            {
                SeatButton.Style = Styles["AvailableSeat"];
                SelectedSeats.Remove(SeatNumber);
            }
            else
            {
                SeatButton.Style = Styles["SelectedSeat"];
                SelectedSeats.Add(SeatNumber);
            }

            CalculatePrice();
        }

        private void IncludeMeal_Toggled(object sender, ToggledEventArgs e)
        {
            // Meal choice changes the unit price for every selected seat, so the whole total is
            // recomputed.
            CalculatePrice();
        }
    }
}
