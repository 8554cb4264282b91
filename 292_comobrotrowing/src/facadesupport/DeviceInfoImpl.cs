/*
 * Holds a client's device ID, client name, two network addresses and display size, and round-trips
 * them through a string-keyed dictionary. The ID and name setters and recover all apply the same
 * MPSClientNames validity check. getAddress chooses between the supplied and the detected address,
 * depending on whether the caller trusts the client. persist writes each field as a string under
 * fixed keys, and recover reads those same keys back, so the key constants serve both directions.
 */
using System;
using System.Collections.Generic;
using System.Net;

using com.obrotro.wing.types;
using com.obrotro.wing.util;

namespace com.obrotro.wing.facadesupport
{

    /**
     * Class to encapsulate basic device/client info supplied by the client.
     */
    public sealed class DeviceInfoImpl : DeviceInfo
    {
        /// <summary>
        /// Keys under which persist writes and recover reads the address fields; each address is
        /// stored as its text plus its type name.
        /// </summary>
        private static readonly String DETECTEDADDR_NAME = "DetectedAddr";
        private static readonly String DETECTEDADDRTYPE_NAME = "DetectedAddrType";
        private static readonly String SUPPLIEDADDR_NAME = "SuppliedAddr";
        private static readonly String SUPPLIEDADDRTYPE_NAME = "SuppliedAddrType";

        private static readonly String CLIENTNAME_NAME = "ClientName";
        private static readonly String DEVICEID_NAME = "DeviceId";
        private static readonly String DISPLAYSIZE_NAME = "DispSize";

        private String deviceId = DeviceInfoConst.DEFAULT_NAME;
        private String clientName = DeviceInfoConst.DEFAULT_NAME;

        public DeviceInfoImpl()
        {
            // Display size defaults to 1024x768 pixels until it is set or recovered.
            DisplayWidth = 1024;
            DisplayHeight = 768;
        }

        public String DeviceId
        {
            get
            {
                return deviceId;
            }
            set
            {
                // The value is rejected before assignment, so the field keeps its previous value
                // when validation fails.
                if (!MPSClientNames.isValid(value))
                {
                    throw new ArgumentException("DeviceId is null, over-length or contains invalid characters");
                }
                deviceId = value;
            }
        }

        public String ClientName
        {
            get
            {
                return clientName;
            }
            set
            {
                if (!MPSClientNames.isValid(value))
                {
                    throw new ArgumentException("ClientName is null, over-length or contains invalid characters");
                }
                clientName = value;
            }
        }

        public Address DetectedAddress { get; set; }

        public void setDetectedAddress(String value)
        {
            if (value != null)
            {
                if ((value == "127.0.0.1") || (value == "::1") || (value == "0:0:0:0:0:0:0:1"))
                {
                    IPAddress[] addresses = Dns.GetHostAddresses(Dns.GetHostName());
                    value = addresses[0].ToString();
                }
                DetectedAddress = new Address(value);
            }
            else
            {
                // A null input clears any detected address set earlier.
                DetectedAddress = null;
            }
        }

        public Address SuppliedAddress { get; set; }

        public void setSuppliedAddress(String value)
        {
            SuppliedAddress = (value != null ? new Address(value) : null);
        }

        public Address getAddress(bool trustClient)
        {
            // The supplied address is returned only when the caller trusts the client and one was
            // given; e.g. trustClient true with SuppliedAddress null returns DetectedAddress,
            // which may itself be null.
            Address addr = (trustClient && SuppliedAddress != null) ? SuppliedAddress : DetectedAddress;
            return addr;
        }

        public long DisplayWidth { get; set; }

        public long DisplayHeight { get; set; }

        public void persist(Dictionary<String, Object> dest)
        {
            dest[CLIENTNAME_NAME] = clientName;
            dest[DEVICEID_NAME] = deviceId;

            // Address entries are written only when the address is set, so recover finds no key
            // and restores null.
            if (DetectedAddress != null)
            {
                dest[DETECTEDADDR_NAME] = DetectedAddress.ToString();
                dest[DETECTEDADDRTYPE_NAME] = DetectedAddress.getType().ToString();
            }

            if (SuppliedAddress != null)
            {
                dest[SUPPLIEDADDR_NAME] = SuppliedAddress.ToString();
                dest[SUPPLIEDADDRTYPE_NAME] = SuppliedAddress.getType().ToString();
            }

            // Width and height are stored together as one display-size string built from pixels,
            // which recover parses and requires to be in pixel form.
            dest[DISPLAYSIZE_NAME] = AppDisplaySize.fromPixels(DisplayWidth, DisplayHeight).ToString();
        }

        private static String GetStringOrNull(Dictionary<String, Object> dict, String key)
        {
            Object value;
            bool ret = dict.TryGetValue(key, out value);
            // A missing key and a non-string value are both treated as absent.
            if (!ret || !(value is String))
            {
                return null;
            }
            return (String)value;
        }

        public bool recover(Dictionary<String, Object> src)
        {
            String clientName = GetStringOrNull(src, CLIENTNAME_NAME);

            // Every check runs before any field is assigned, so a false return leaves this object
            // unchanged.
            if (!MPSClientNames.isValid(clientName))
            {
                return false;
            }

            String deviceId = GetStringOrNull(src, DEVICEID_NAME);
            if (!MPSClientNames.isValid(deviceId))
            {
                return false;
            }

            Address detectedAddress = null;
            String a = GetStringOrNull(src, DETECTEDADDR_NAME);
            if (a != null)
            {
                String t = GetStringOrNull(src, DETECTEDADDRTYPE_NAME);
                // The type string is null when only the address key is present; it is passed to
                // AddressType.fromString as is.
                detectedAddress = new Address(a, AddressType.fromString(t));
            }

            Address suppliedAddress = null;
            a = GetStringOrNull(src, SUPPLIEDADDR_NAME);
            if (a != null)
            {
                String t = GetStringOrNull(src, SUPPLIEDADDRTYPE_NAME);
                suppliedAddress = new Address(a, AddressType.fromString(t));
            }

            AppDisplaySize dispSize = AppDisplaySize.fromString(GetStringOrNull(src, DISPLAYSIZE_NAME));

            if (dispSize == null || !dispSize.isPixels())
            {
                return false;
            }

            this.clientName = clientName;
            this.deviceId = deviceId;
            DetectedAddress = detectedAddress;
            SuppliedAddress = suppliedAddress;
            DisplayWidth = dispSize.getWidth();
            DisplayHeight = dispSize.getHeight();

            return true;
        }

    }
}
