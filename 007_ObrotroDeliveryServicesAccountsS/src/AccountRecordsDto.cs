/*
 * Acts as the accounts root document holding the account records.
 */
namespace Obrotro.DeliveryServices.AccountsService.Contract
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot(ElementName = "accounts", Namespace = Namespaces.Accounts)]
    public class AccountRecordsDto
    {
        /// <summary>
        /// XmlElement makes each account a direct child of the root, with no wrapper element.
        /// </summary>
        [XmlElement("account")]
        public List<AccountRecordDto> Accounts { get; set; }
    }
}
