/*
 * Edits the shipping details of the customer held in Utility.selectedCustomer. OnAppearing sets
 * the ship-to location in the Cust_STLoc picker without running its change handler. A later pick
 * runs STLocChanged, which copies that location's address, contact and numbers into the entries.
 * When WS.PHONEFMTED is set, each phone or fax is shown in three boxes split 3, 3 and the rest,
 * and Ok_ButtonClicked pads and joins the boxes so the same split reads them back. Ok writes the
 * entries to the customer and pops the page, Cancel pops without writing, and the Unfocused
 * handlers trim each number entry.
 */
using SalesAnywhere.Model.Class;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SalesAnywhere.Model.Functional;

namespace SalesAnywhere.Views
{
    public partial class CustomerDetail : ContentPage
    {
        
        /// <summary>
        /// Restores the picker selection each time the page shows. The saved shipToCode is used
        /// until the user has picked a location (ShipLocEdited). After that, the index that
        /// Ok_ButtonClicked saved in lastLocPos is used instead.
        /// </summary>
        protected override void OnAppearing()
        {
            // Setting SelectedIndex raises SelectedIndexChanged. With the handler detached,
            // restoring the selection does not rerun STLocChanged, so the entries are not reloaded
            // and opening the page does not set ShipLocEdited.
            Cust_STLoc.SelectedIndexChanged -= STLocChanged;
            // An empty or null shipToCode also falls through to lastLocPos, even when the location
            // has never been edited.
            if (!string.IsNullOrEmpty(Utility.selectedCustomer.shipToCode) && !Utility.selectedCustomer.ShipLocEdited)
            {
                // Finds the position of the item equal to shipToCode. For items ["A", "B"] and
                // code "B", the index is 1.
                Cust_STLoc.SelectedIndex = Cust_STLoc.Items.IndexOf(Cust_STLoc.Items.Where(a => a == Utility.selectedCustomer.shipToCode).First());                
            }
            else
            {
                // lastLocPos is written by Ok_ButtonClicked from the picker's own SelectedIndex,
                // so -1 restores an empty selection.
                Cust_STLoc.SelectedIndex = Utility.selectedCustomer.lastLocPos;
            }
            // The handler is attached again only after the index is set, so later choices by the
            // user do reach STLocChanged.
            Cust_STLoc.SelectedIndexChanged += STLocChanged;
            
        }

        /// <summary>
        /// Se actualiza información sobre ubicación de envío en campos de pantalla
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void STLocChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when the picker has no selection. Nothing is loaded then, and
            // ShipLocEdited keeps its value.
            if (Cust_STLoc.SelectedIndex != -1)
            {
                // Se inicia el proceso overlay de progreso
                progress.On();
                // The picker text is matched against locCode, so each picker item is expected to
                // equal a location code. Find returns the first match.
                LocationDetail ld = Utility.selectedCustomer.shipLocation.Find(x => x.locCode.Equals(Cust_STLoc.SelectedItem.ToString()));                

                #region Se actualizan entries dependiendo de si la ubicación tiene información

                // Address and name fields are copied as they are, with no trimming, and overwrite
                // whatever the previous location left in them.
                Cust_STAddress1.Text = ld.address1;
                Cust_STAddress2.Text = ld.address2;
                Cust_STAddress3.Text = ld.address3;
                Cust_STAddress4.Text = ld.address4;
                Cust_STCity.Text = ld.city;
                Cust_STState.Text = ld.state;
                Cust_STCountry.Text = ld.country;
                Cust_STZip.Text = ld.postalCode;
                Cust_STName.Text = ld.description;

                // TELEPHONE ENTRIES
                if (!String.IsNullOrEmpty(ld.telephone))
                {
                    // WS.PHONEFMTED chooses the layout: three boxes when set, the single
                    // Cust_Telephone entry when not. Only the boxes of the active layout are
                    // written in this branch.
                    if (WS.PHONEFMTED)
                    {
                        // The length checks keep Substring within range. Boxes the length does not
                        // cover are cleared, so no digits from the previous location remain.
                        if (ld.telephone.Length > 6)
                        {
                            // Example: "5551234567" gives "555", "123" and "4567". The third box
                            // takes everything from position 6 on, whatever its length.
                            Telephone1.Text = ld.telephone.Substring(0, 3).Trim();
                            Telephone2.Text = ld.telephone.Substring(3, 3).Trim();
                            Telephone3.Text = ld.telephone.Substring(6).Trim();
                        }
                        else if (ld.telephone.Length > 3)
                        {
                            // Example: "55512" (length 5) gives "555" and "12", and the third box
                            // is emptied.
                            Telephone1.Text = ld.telephone.Substring(0, 3).Trim();
                            Telephone2.Text = ld.telephone.Substring(3).Trim();
                            Telephone3.Text = "";
                        }
                        else if(ld.telephone.Length > 0)
                        {
                            // Lengths 1 to 3 fit in the first box, so "55" gives "55" and the
                            // other two boxes are emptied.
                            Telephone1.Text = ld.telephone.Substring(0).Trim();
                            Telephone2.Text = ""; Telephone3.Text = "";
                        }
                    }
                    else
                    {
                        // The whole value goes in untrimmed. TelFullUnfocused trims it only once
                        // the user leaves the entry.
                        Cust_Telephone.Text = ld.telephone;
                    }
                }
                else
                {
                    // An empty or null number clears both layouts, so the hidden layout cannot
                    // keep a value from the previous location.
                    Telephone1.Text = ""; Telephone2.Text = ""; Telephone3.Text = ""; Cust_Telephone.Text = "";
                }

                // FAX ENTRIES
                if (!String.IsNullOrEmpty(ld.fax))
                {
                    // The fax is split the same way as the telephone: 3, 3 and the rest. The same
                    // rule applies, so shorter values clear the later boxes.
                    if (WS.PHONEFMTED)
                    {
                        if (ld.fax.Length > 6)
                        {
                            Fax1.Text = ld.fax.Substring(0, 3).Trim();
                            Fax2.Text = ld.fax.Substring(3, 3).Trim();
                            Fax3.Text = ld.fax.Substring(6).Trim();
                        }
                        else if (ld.fax.Length > 3)
                        {
                            Fax1.Text = ld.fax.Substring(0, 3).Trim();
                            Fax2.Text = ld.fax.Substring(3).Trim();
                            Fax3.Text = "";
                        }
                        else if (ld.fax.Length > 0)
                        {
                            Fax1.Text = ld.fax.Substring(0).Trim();
                            Fax2.Text = ""; Fax3.Text = "";
                        }
                    }
                    else
                    {
                        // This value is also stored untrimmed, and FaxFullUnfocused trims it on
                        // leaving the entry.
                        Cust_Fax.Text = ld.fax;
                    }
                }
                else
                {
                    Fax1.Text = ""; Fax2.Text = ""; Fax3.Text = ""; Cust_Fax.Text = "";
                }

                // Email and contact name are copied as they are. Cust_Comment is not touched here,
                // so a comment typed on the page survives a change of location.
                Cust_Email.Text = ld.email;
                Cust_Contact.Text = ld.contactName;

                // CONTACT PHONE
                if (!String.IsNullOrEmpty(ld.contactPhone))
                {
                    // The contact phone follows the telephone's split and clearing rules. For
                    // example, "5551234" gives "555", "123" and "4".
                    if (WS.PHONEFMTED)
                    {
                        if (ld.contactPhone.Length > 6)
                        {
                            ContactPhone1.Text = ld.contactPhone.Substring(0, 3).Trim();
                            ContactPhone2.Text = ld.contactPhone.Substring(3, 3).Trim();
                            ContactPhone3.Text = ld.contactPhone.Substring(6).Trim();
                        }
                        else if (ld.contactPhone.Length > 3)
                        {
                            ContactPhone1.Text = ld.contactPhone.Substring(0, 3).Trim();
                            ContactPhone2.Text = ld.contactPhone.Substring(3).Trim();
                            ContactPhone3.Text = "";
                        }
                        else if(ld.contactPhone.Length > 0)
                        {
                            ContactPhone1.Text = ld.contactPhone.Substring(0).Trim();
                            ContactPhone2.Text = ""; ContactPhone3.Text = "";
                        }
                    }
                    else
                    {
                        Cust_ContactPhone.Text = ld.contactPhone;
                    }
                }
                else
                {
                    ContactPhone1.Text = ""; ContactPhone2.Text = ""; ContactPhone3.Text = ""; Cust_ContactPhone.Text = "";
                }

                // CONTACT FAX
                if (!String.IsNullOrEmpty(ld.contactFax))
                {
                    // The contact fax uses the same split. A three-character value such as "555"
                    // fills only the first box.
                    if (WS.PHONEFMTED)
                    {
                        if (ld.contactFax.Length > 6)
                        {
                            ContactFax1.Text = ld.contactFax.Substring(0, 3).Trim();
                            ContactFax2.Text = ld.contactFax.Substring(3, 3).Trim();
                            ContactFax3.Text = ld.contactFax.Substring(6).Trim();
                        }
                        else if (ld.contactFax.Length > 3)
                        {
                            ContactFax1.Text = ld.contactFax.Substring(0, 3).Trim();
                            ContactFax2.Text = ld.contactFax.Substring(3).Trim();
                            ContactFax3.Text = "";
                        }
                        else if(ld.contactFax.Length > 0)
                        {
                            ContactFax1.Text = ld.contactFax.Substring(0).Trim();
                            ContactFax2.Text = ""; ContactFax3.Text = "";
                        }
                    }
                    else
                    {
                        Cust_ContactFax.Text = ld.contactFax;
                    }
                }
                else
                {
                    ContactFax1.Text = ""; ContactFax2.Text = ""; ContactFax3.Text = ""; Cust_ContactFax.Text = "";
                }
                Cust_ContactEmail.Text = ld.contactEmail;
                #endregion

                // Once this is set, OnAppearing stops looking up shipToCode and restores
                // lastLocPos instead. Cancel_ButtonClicked does not reset it.
                Utility.selectedCustomer.ShipLocEdited = true;
                // Nothing in this handler awaits, so the overlay is switched off within the same
                // call that switched it on.
                progress.Off();
            }
        }

        /// <summary>
        /// Se guardan los cambios hechos para un cliente seleccionado en la aplicación
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Ok_ButtonClicked(object sender, EventArgs e)
        {
            // Se inicia el proceso overlay de progreso
            progress.On();
            // Se guardan los atributos
            Utility.selectedCustomer.shipmentAddress1 = Cust_STAddress1.Text;
            // Each entry is copied onto Utility.selectedCustomer, the shared object that
            // OnAppearing and STLocChanged also read.
            Utility.selectedCustomer.shipmentAddress2 = Cust_STAddress2.Text;
            Utility.selectedCustomer.shipmentAddress3 = Cust_STAddress3.Text;
            Utility.selectedCustomer.shipmentAddress4 = Cust_STAddress4.Text;
            Utility.selectedCustomer.shipmentCity = Cust_STCity.Text;
            Utility.selectedCustomer.shipmentState = Cust_STState.Text;
            Utility.selectedCustomer.shipmentCountry = Cust_STCountry.Text;
            Utility.selectedCustomer.shipmentPostal = Cust_STZip.Text;
            Utility.selectedCustomer.comment = Cust_Comment.Text;
            Utility.selectedCustomer.shipmentName = Cust_STName.Text;
            // Saving the index lets OnAppearing show the same location next time, once
            // ShipLocEdited is set.
            Utility.selectedCustomer.lastLocPos = Cust_STLoc.SelectedIndex;
            Utility.selectedCustomer.shipmentContact = Cust_Contact.Text;

            // SHIPMENT PHONE
            if (WS.PHONEFMTED)
            {
                // The boxes are handled in the order 1, 2, 3, so box 1 is already padded if it
                // held text when the box 2 branch checks it. PadRight(3) keeps box 2 at position 3
                // in the joined string, which matches the split in STLocChanged.
                if (!String.IsNullOrEmpty(Telephone1.Text))
                {
                    // Example: "55" becomes "55 ". A box holding only spaces trims to "" and is
                    // then padded back to three spaces.
                    Telephone1.Text = Telephone1.Text.Trim().PadRight(3);
                }
                if (!String.IsNullOrEmpty(Telephone2.Text))
                {
                    // No dejar campos vacios en medio de un telefono
                    if (string.IsNullOrEmpty(Telephone1.Text))
                    {
                        // Three spaces hold the place of an empty first box. With box 2 = "123",
                        // the joined value starts "   123" instead of "123", so the digits are not
                        // read back as box 1.
                        Telephone1.Text = "   ";
                    }
                    Telephone2.Text = Telephone2.Text.Trim().PadRight(3);
                }
                if (!String.IsNullOrEmpty(Telephone3.Text))
                {
                    // No dejar campos vacios en medio de un telefono
                    if (string.IsNullOrEmpty(Telephone1.Text))
                    {
                        Telephone1.Text = "   ";
                    }
                    if (string.IsNullOrEmpty(Telephone2.Text))
                    {
                        Telephone2.Text = "   ";
                    }
                    // The last box is only trimmed, not padded, because nothing follows it and
                    // STLocChanged reads it as the remainder from position 6.
                    Telephone3.Text = Telephone3.Text.Trim();
                }
                // Example: boxes "55", "12" and "4567" join to "55 12 4567". STLocChanged splits
                // that into "55 ", "12 " and "4567" and trims them back to the typed values. Three
                // empty or null boxes give an empty string.
                Utility.selectedCustomer.shipmentPhone = Telephone1.Text + Telephone2.Text + Telephone3.Text;
            }
            else
            {
                if (!String.IsNullOrEmpty(Cust_Telephone.Text))
                {
                    // The value is only trimmed, and a null entry is stored as null.
                    Cust_Telephone.Text = Cust_Telephone.Text.Trim();
                }
                Utility.selectedCustomer.shipmentPhone = Cust_Telephone.Text;
            }

            // SHIPMENT FAX
            if (WS.PHONEFMTED)
            {
                // The fax boxes get the same padding and placeholders as the telephone, so a
                // stored fax splits back the same way.
                if (!String.IsNullOrEmpty(Fax1.Text))
                {
                    Fax1.Text = Fax1.Text.Trim().PadRight(3);
                }
                if (!String.IsNullOrEmpty(Fax2.Text))
                {
                    // No dejar campos vacios en medio de un telefono
                    if (string.IsNullOrEmpty(Fax1.Text))
                    {
                        Fax1.Text = "   ";
                    }
                    Fax2.Text = Fax2.Text.Trim().PadRight(3);
                }
                if (!String.IsNullOrEmpty(Fax3.Text))
                {
                    // No dejar campos vacios en medio de un telefono
                    if (string.IsNullOrEmpty(Fax1.Text))
                    {
                        Fax1.Text = "   ";
                    }
                    if (string.IsNullOrEmpty(Fax2.Text))
                    {
                        Fax2.Text = "   ";
                    }
                    Fax3.Text = Fax3.Text.Trim();
                }
                // Example: boxes "", "" and "99" store six spaces followed by "99". STLocChanged
                // later reads that back as "", "" and "99".
                Utility.selectedCustomer.shipmentFax = Fax1.Text + Fax2.Text + Fax3.Text;
            }
            else
            {
                if (!String.IsNullOrEmpty(Cust_Fax.Text))
                {
                    Cust_Fax.Text = Cust_Fax.Text.Trim();
                }
                Utility.selectedCustomer.shipmentFax = Cust_Fax.Text;
            }

            // Email is stored untrimmed, unlike the number entries.
            Utility.selectedCustomer.shipmentEmail = Cust_Email.Text;

            // SHIPMENT CONTACT PHONE
            if (WS.PHONEFMTED)
            {
                // The contact phone is normalised the same way: boxes 1 and 2 are padded to three
                // characters, and empty earlier boxes get spaces when a later box has text.
                if (!String.IsNullOrEmpty(ContactPhone1.Text))
                {
                    ContactPhone1.Text = ContactPhone1.Text.Trim().PadRight(3);
                }
                if (!String.IsNullOrEmpty(ContactPhone2.Text))
                {
                    // No dejar campos vacios en medio de un telefono
                    if (string.IsNullOrEmpty(ContactPhone1.Text))
                    {
                        ContactPhone1.Text = "   ";
                    }
                    ContactPhone2.Text = ContactPhone2.Text.Trim().PadRight(3);
                }
                if (!String.IsNullOrEmpty(ContactPhone3.Text))
                {
                    // No dejar campos vacios en medio de un telefono
                    if (string.IsNullOrEmpty(ContactPhone1.Text))
                    {
                        ContactPhone1.Text = "   ";
                    }
                    if (string.IsNullOrEmpty(ContactPhone2.Text))
                    {
                        ContactPhone2.Text = "   ";
                    }
                    ContactPhone3.Text = ContactPhone3.Text.Trim();
                }
                Utility.selectedCustomer.shipmentContactPhone = ContactPhone1.Text + ContactPhone2.Text + ContactPhone3.Text;
            }
            else
            {
                if (!String.IsNullOrEmpty(Cust_ContactPhone.Text))
                {
                    Cust_ContactPhone.Text = Cust_ContactPhone.Text.Trim();
                }
                Utility.selectedCustomer.shipmentContactPhone = Cust_ContactPhone.Text;
            }

            // SHIPMENT CONTACT FAX
            if (WS.PHONEFMTED)
            {
                // The contact fax uses the same padding, so its stored value also splits back at
                // positions 3 and 6.
                if (!String.IsNullOrEmpty(ContactFax1.Text))
                {
                    ContactFax1.Text = ContactFax1.Text.Trim().PadRight(3);
                }
                if (!String.IsNullOrEmpty(ContactFax2.Text))
                {
                    // No dejar campos vacios en medio de un telefono
                    if (string.IsNullOrEmpty(ContactFax1.Text))
                    {
                        ContactFax1.Text = "   ";
                    }
                    ContactFax2.Text = ContactFax2.Text.Trim().PadRight(3);
                }
                if (!String.IsNullOrEmpty(ContactFax3.Text))
                {
                    // No dejar campos vacios en medio de un telefono
                    if (string.IsNullOrEmpty(ContactFax1.Text))
                    {
                        ContactFax1.Text = "   ";
                    }
                    if (string.IsNullOrEmpty(ContactFax2.Text))
                    {
                        ContactFax2.Text = "   ";
                    }
                    ContactFax3.Text = ContactFax3.Text.Trim();
                }
                Utility.selectedCustomer.shipmentContactFax = ContactFax1.Text + ContactFax2.Text + ContactFax3.Text;
            }
            else
            {
                if (!String.IsNullOrEmpty(Cust_ContactFax.Text))
                {
                    Cust_ContactFax.Text = Cust_ContactFax.Text.Trim();
                }
                Utility.selectedCustomer.shipmentContactFax = Cust_ContactFax.Text;
            }
            Utility.selectedCustomer.shipmentContactEmail = Cust_ContactEmail.Text;

            // The overlay stays on while the page is popped and is switched off only after
            // PopAsync completes.
            await Navigation.PopAsync();
            // Se detiene el proceso overlay de progreso
            progress.Off();
        }

        /// <summary>
        /// Cancelar pantalla de detalle de cliente
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Cancel_ButtonClicked(object sender, EventArgs e)
        {
            // Se inicia el proceso overlay de progreso
            progress.On();
            // Leaves without writing any entry to Utility.selectedCustomer. A ShipLocEdited flag
            // already set by STLocChanged stays set.
            await Navigation.PopAsync();
            // Se detiene el proceso overlay de progreso
            progress.Off();
        }

        /// <summary>
        /// Eventos de unfocus de cada phone/fax entry con el fin de ajustar el texto del entry seleccionado
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Tel1Unfocused(object sender, FocusEventArgs e)
        {
            ((Entry)sender).Unfocused -= Tel1Unfocused;
            // The handler is detached from the sender while Text is rewritten and attached again
            // afterwards. The text is read from e.VisualElement but written to Telephone1, so this
            // handler belongs on that entry. Null or empty text becomes String.Empty, so
            // Ok_ButtonClicked pads from a trimmed value.
            if (!String.IsNullOrEmpty(((Entry)e.VisualElement).Text))
            {
                // Example: " 555 " becomes "555". Text of only spaces trims to "", the same result
                // as the empty branch.
                Telephone1.Text = ((Entry)e.VisualElement).Text.Trim();
            }
            else
            {
                Telephone1.Text = String.Empty;
            }
            ((Entry)sender).Unfocused += Tel1Unfocused;
        }
        /// <summary>
        /// Trims the second telephone box in the same way, writing to Telephone2 whichever entry
        /// raised the event.
        /// </summary>
        private void Tel2Unfocused(object sender, FocusEventArgs e)
        {
            ((Entry)sender).Unfocused -= Tel2Unfocused;
            if (!String.IsNullOrEmpty(((Entry)e.VisualElement).Text))
            {
                Telephone2.Text = ((Entry)e.VisualElement).Text.Trim();
            }
            else
            {
                Telephone2.Text = String.Empty;
            }
            ((Entry)sender).Unfocused += Tel2Unfocused;
        }
        /// <summary>
        /// Trims the third telephone box, which Ok_ButtonClicked then stores without padding.
        /// </summary>
        private void Tel3Unfocused(object sender, FocusEventArgs e)
        {
            ((Entry)sender).Unfocused -= Tel3Unfocused;
            if (!String.IsNullOrEmpty(((Entry)e.VisualElement).Text))
            {
                Telephone3.Text = ((Entry)e.VisualElement).Text.Trim();
            }
            else
            {
                Telephone3.Text = String.Empty;
            }
            ((Entry)sender).Unfocused += Tel3Unfocused;
        }
        /// <summary>
        /// Trims the single telephone entry used when WS.PHONEFMTED is off.
        /// </summary>
        private void TelFullUnfocused(object sender, FocusEventArgs e)
        {
            ((Entry)sender).Unfocused -= TelFullUnfocused;
            if (!String.IsNullOrEmpty(((Entry)e.VisualElement).Text))
            {
                Cust_Telephone.Text = ((Entry)e.VisualElement).Text.Trim();
            }
            else
            {
                Cust_Telephone.Text = String.Empty;
            }
            ((Entry)sender).Unfocused += TelFullUnfocused;
        }
        /// <summary>
        /// Trims the first fax box before Ok_ButtonClicked pads it to three characters.
        /// </summary>
        private void Fax1Unfocused(object sender, FocusEventArgs e)
        {
            ((Entry)sender).Unfocused -= Fax1Unfocused;
            if (!String.IsNullOrEmpty(((Entry)e.VisualElement).Text))
            {
                Fax1.Text = ((Entry)e.VisualElement).Text.Trim();
            }
            else
            {
                Fax1.Text = String.Empty;
            }
            ((Entry)sender).Unfocused += Fax1Unfocused;
        }
        /// <summary>
        /// Trims the second fax box, which is written to Fax2 whichever entry raised the event.
        /// </summary>
        private void Fax2Unfocused(object sender, FocusEventArgs e)
        {
            ((Entry)sender).Unfocused -= Fax2Unfocused;
            if (!String.IsNullOrEmpty(((Entry)e.VisualElement).Text))
            {
                Fax2.Text = ((Entry)e.VisualElement).Text.Trim();
            }
            else
            {
                Fax2.Text = String.Empty;
            }
            ((Entry)sender).Unfocused += Fax2Unfocused;
        }
        /// <summary>
        /// Trims the third fax box, the remainder after position 6 when the fax is joined.
        /// </summary>
        private void Fax3Unfocused(object sender, FocusEventArgs e)
        {
            ((Entry)sender).Unfocused -= Fax3Unfocused;
            if (!String.IsNullOrEmpty(((Entry)e.VisualElement).Text))
            {
                Fax3.Text = ((Entry)e.VisualElement).Text.Trim();
            }
            else
            {
                Fax3.Text = String.Empty;
            }
            ((Entry)sender).Unfocused += Fax3Unfocused;
        }
        /// <summary>
        /// Trims the single fax entry used when WS.PHONEFMTED is off.
        /// </summary>
        private void FaxFullUnfocused(object sender, FocusEventArgs e)
        {
            ((Entry)sender).Unfocused -= FaxFullUnfocused;
            if (!String.IsNullOrEmpty(((Entry)e.VisualElement).Text))
            {
                Cust_Fax.Text = ((Entry)e.VisualElement).Text.Trim();
            }
            else
            {
                Cust_Fax.Text = String.Empty;
            }
            ((Entry)sender).Unfocused += FaxFullUnfocused;
        }
        /// <summary>
        /// Trims the first contact phone box before it is padded on save.
        /// </summary>
        private void ContactPhone1Unfocused(object sender, FocusEventArgs e)
        {
            ((Entry)sender).Unfocused -= ContactPhone1Unfocused;
            if (!String.IsNullOrEmpty(((Entry)e.VisualElement).Text))
            {
                ContactPhone1.Text = ((Entry)e.VisualElement).Text.Trim();
            }
            else
            {
                ContactPhone1.Text = String.Empty;
            }
            ((Entry)sender).Unfocused += ContactPhone1Unfocused;
        }
        /// <summary>
        /// Trims the second contact phone box, written to ContactPhone2 whichever entry raised the
        /// event.
        /// </summary>
        private void ContactPhone2Unfocused(object sender, FocusEventArgs e)
        {
            ((Entry)sender).Unfocused -= ContactPhone2Unfocused;
            if (!String.IsNullOrEmpty(((Entry)e.VisualElement).Text))
            {
                ContactPhone2.Text = ((Entry)e.VisualElement).Text.Trim();
            }
            else
            {
                ContactPhone2.Text = String.Empty;
            }
            ((Entry)sender).Unfocused += ContactPhone2Unfocused;
        }
        /// <summary>
        /// Trims the third contact phone box, which is stored without padding.
        /// </summary>
        private void ContactPhone3Unfocused(object sender, FocusEventArgs e)
        {
            ((Entry)sender).Unfocused -= ContactPhone3Unfocused;
            if (!String.IsNullOrEmpty(((Entry)e.VisualElement).Text))
            {
                ContactPhone3.Text = ((Entry)e.VisualElement).Text.Trim();
            }
            else
            {
                ContactPhone3.Text = String.Empty;
            }
            ((Entry)sender).Unfocused += ContactPhone3Unfocused;
        }
        /// <summary>
        /// Trims the single contact phone entry used when WS.PHONEFMTED is off.
        /// </summary>
        private void ContactPhoneFullUnfocused(object sender, FocusEventArgs e)
        {
            ((Entry)sender).Unfocused -= ContactPhoneFullUnfocused;
            if (!String.IsNullOrEmpty(((Entry)e.VisualElement).Text))
            {
                Cust_ContactPhone.Text = ((Entry)e.VisualElement).Text.Trim();
            }
            else
            {
                Cust_ContactPhone.Text = String.Empty;
            }
            ((Entry)sender).Unfocused += ContactPhoneFullUnfocused;
        }
    }
}
