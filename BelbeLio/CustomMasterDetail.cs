/*
 * Builds the app's root master-detail shell. The detail side starts on the assignments page, and
 * the master side is a blue menu page holding a list of seven sections above a Sign Out button.
 * Selecting a row replaces Detail with a new NavigationPage around the page resolved for that
 * section, then hides the menu and clears the selection. The Sign Out button calls CommonHelper's
 * Logout.
 */
using System;
using System.Collections.Generic;
using FreshMvvm;
using Xamarin.Forms;

namespace BelbeLio
{
    public class CustomMasterDetail : FreshMasterDetailNavigationContainer
    {
        /// <summary>
        ///  Instantiate a new CustomMasterDetail, show the assignments and build the menu.
        /// </summary>
        public CustomMasterDetail()
        {
            // Detail is set before the menu is built, so the shell has content on first display.
            // It is the same page the Assignments row resolves to.
            Detail = new NavigationPage(FreshPageModelResolver.ResolvePageModel<AssignmentsPageModel>());
            // Builds Master and switches the shell to popover behaviour.
            CreateMenuPage("Menu");
        }

        /// <summary>
        ///  Load the custom menu.  Include the setup for icons to be used.
        /// </summary>
        /// <param name="menuPageTitle"></param>
        protected void CreateMenuPage(string menuPageTitle)
        {
            // One color is shared by the menu page background, the list, the Sign Out button and
            // the navigation bar, so they read as one panel.
            var backgroundColor = Color.FromHex("#0161b5");

            // The content page holds two stacks. The list stack expands from the top, and the
            // button stack sits at the end, which keeps Sign Out at the bottom.
            Master = new NavigationPage(new ContentPage
            {
                Padding = new Thickness(0, 0, 0, 0),
                Title = "LanvoLin",
                Content = new StackLayout
                {
                    BackgroundColor = backgroundColor,
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        // Assignment, Request, Post Game Reports, Availability Blocks, Location Blocks, Profile, Help.  Build the list in the center
                        new StackLayout
                            {
                                VerticalOptions = LayoutOptions.StartAndExpand,
                                Children =
                                {
                                    BuildList(backgroundColor)
                                }
                            },

                        // Sign out button on the bottom
                        new StackLayout
                        {
                            VerticalOptions = LayoutOptions.End,
                            Children =
                            {
                                BuildButton(backgroundColor)
                            }
                        }
                    },
                },
            })
            {
                // MasterDetailPage requires the master page to have a title, which this sets.
                Title = "Menu",
                BarBackgroundColor = backgroundColor
            };

            // set the masterbehavior to popover to hide the iOS title field
            MasterBehavior = MasterBehavior.Popover;
        }

        /// <summary>
        ///  Builds the list off of the menu non-signout content.
        /// </summary>
        /// <param name="backgroundColor"></param>
        /// <returns>ListView</returns>
        private ListView BuildList(Color backgroundColor)
        {
            // The order here is the display order. Each Title must match a case in the
            // ItemSelected switch exactly; a row whose title has no case would only close the
            // menu.
            var menuPages = new List<CustomMasterPageItem>
            {
                new CustomMasterPageItem
                {
                    Title = "Assignments",
                    IconSource = "icon_assignments.png",
                },
                new CustomMasterPageItem
                {
                    Title = "Request",
                    IconSource = "icon_request.png",
                },
                new CustomMasterPageItem
                {
                    Title = "Post Game Reports",
                    IconSource = "icon_postGameReports.png"
                },
                new CustomMasterPageItem
                {
                    Title = "Availability Blocks",
                    IconSource = "icon_availabilityBlocks.png",
                },
                new CustomMasterPageItem
                {
                    Title = "Location Blocks",
                    IconSource = "icon_location.png",
                },
                new CustomMasterPageItem
                {
                    Title = "Profile",
                    IconSource = "icon_profile.png"
                },
                new CustomMasterPageItem
                {
                    Title = "Help",
                    IconSource = "icon_help.png"
                },
            };


            // HeightRequest 400 with RowHeight 50 leaves room for eight rows, so the seven items
            // fit without scrolling.
            var menuList = new ListView
            {

                // Layout and color
                SeparatorColor = Color.FromHex("#265278"),
                BackgroundColor = backgroundColor,
                HeightRequest = 400,
                RowHeight = 50,

                // Source info with a created template to desired style
                ItemsSource = menuPages,
                ItemTemplate = new DataTemplate(() =>
                {
                    // Each row is an ImageCell bound by property name to the item's Title and
                    // IconSource. The text color is fixed white rather than bound.
                    ImageCell cell = new ImageCell();
                    cell.SetBinding(TextCell.TextProperty, "Title");
                    cell.SetBinding(ImageCell.ImageSourceProperty, "IconSource");
                    cell.SetValue(TextCell.TextColorProperty, Color.FromHex("#ffffff"));
                    return cell;
                }),
            };

            // On click event
            menuList.ItemSelected += async (sender, args) =>
            {
                // Clearing the selection below fires this again with no item.
                if (args.SelectedItem == null)
                    return;

                // Get the selected item
                switch (((CustomMasterPageItem)args.SelectedItem).Title)
                {
                    // Each menu option, make sure the right side shows the correct content
                    case "Assignments":
                        {
                            // Each case resolves a fresh page model and wraps it in a new
                            // NavigationPage, so any pages pushed in the previous section's stack
                            // are dropped.
                            var page = FreshPageModelResolver.ResolvePageModel<AssignmentsPageModel>();
                            Detail = new NavigationPage(page);
                            break;
                        }

                    case "Request":
                        {
                            var page = FreshPageModelResolver.ResolvePageModel<RequestsPageModel>();
                            Detail = new NavigationPage(page);
                            break;
                        }

                    case "Post Game Reports":
                        {
                            var page = FreshPageModelResolver.ResolvePageModel<PostGameReportsPageModel>();
                            Detail = new NavigationPage(page);
                            break;
                        }

                    case "Availability Blocks":
                        {
                            var page = FreshPageModelResolver.ResolvePageModel<AvailabilityBlocksPageModel>();
                            Detail = new NavigationPage(page);
                            break;
                        }

                    case "Location Blocks":
                        {
                            var page = FreshPageModelResolver.ResolvePageModel<LocationBlocksPageModel>();
                            Detail = new NavigationPage(page);
                            break;
                        }

                    case "Profile":
                        {
                            var page = FreshPageModelResolver.ResolvePageModel<ProfilePageModel>();
                            Detail = new NavigationPage(page);
                            break;
                        }

                    case "Help":
                        {
                            var page = FreshPageModelResolver.ResolvePageModel<HelpPageModel>();
                            Detail = new NavigationPage(page);
                            break;
                        }
                }

                // Hide the menu, and clear the selection so the same section can be tapped again
                IsPresented = false;
                menuList.SelectedItem = null;
            };

            return menuList;
        }

        /// <summary>
        ///  Sign Out button
        /// </summary>
        /// <param name="backgroundColor"></param>
        /// <returns></returns>
        private Button BuildButton(Color backgroundColor)
        {
            // Fills the width, matches the menu background and has no border, so it blends into
            // the panel.
            var button = new Button
            {
                BackgroundColor = backgroundColor,
                TextColor = Color.FromHex("#ffffff"),
                BorderWidth = 0,
                Text = "Sign Out",
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // The handler is a named method that only forwards to Logout.
            button.Clicked += OnSignOutClicked;
            return button;
        }

        private void OnSignOutClicked(object sender, EventArgs e)
        {
            // This handler changes nothing on the shell itself; everything after sign-out is left
            // to CommonHelper.
            Helpers.CommonHelper.Instance.Logout();
        }
    }
}
