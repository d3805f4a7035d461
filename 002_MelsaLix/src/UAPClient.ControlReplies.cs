/*
 * Turns the hex-string payloads of device reply packets (universal status, curtain motor,
 * thermostat, IR and scene management) into model objects and raises the matching client event for
 * each. Every parser reads fields from pac._AdditionalCommand as two-character hex pairs at fixed
 * character offsets. The first pair usually picks read ("00") or modify ("01"), and the second
 * pair picks the sub-command that sets the rest of the layout. The device ID always comes from
 * uapgram.src with its bytes reversed. Parse errors are caught, so a short or malformed payload
 * gives a partly filled model or no event at all.
 */
using System.Linq;

namespace MelsaLix
{
	public sealed partial class UAPClient
	{
		/// <summary>
		/// Parses a universal status reply and raises DeviceUniversalStatusEvent only if the outer
		/// parse succeeds. The model, holding at least deviceID, is returned either way. A first
		/// byte of 0xFF marks a full status list. Any other first byte marks a single status
		/// number/value pair.
		/// </summary>
		private MelsaLix.Models.OperatingModel.UniversalOperatingStatusModel AnalyzeUniversalOperatingStatus(MelsaLix.Models.UAPModel uapgram, UAPDataTools.Packet pac) {
			MelsaLix.Models.OperatingModel.UniversalOperatingStatusModel operatingStatusModel = new MelsaLix.Models.OperatingModel.UniversalOperatingStatusModel();
			// BitConverter.GetBytes follows host byte order, so the reversed array gives
			// most-significant-byte-first hex on a little-endian host.
			operatingStatusModel.deviceID = UAPDataTools.ByteArrayToString(System.BitConverter.GetBytes(uapgram.src).Reverse<byte>().ToArray<byte>());
			try {
				int num = System.Convert.ToInt32(pac._AdditionalCommand.Substring(0, 2), 16);
				if (num == 255) {
					// In list form the second byte is the entry count. For example, "FF03010200"
					// gives count 3 and totalStatus [1, 2, 0].
					operatingStatusModel.totalStatusCount = new System.Nullable<int>(System.Convert.ToInt32(pac._AdditionalCommand.Substring(2, 2), 16));
					// If the payload holds fewer than 4 + 2*count characters, Substring throws and
					// the outer catch skips the event, leaving totalStatus unset.
					int[] array = new int[operatingStatusModel.totalStatusCount.Value];
					for (int i = 0; i < operatingStatusModel.totalStatusCount; i++) {
						// (i + 2) * 2 skips the four characters of the 0xFF marker and the count,
						// so entry 0 starts at character 4.
						array[i] = System.Convert.ToInt32(pac._AdditionalCommand.Substring((i + 2) * 2, 2), 16);
					}
					operatingStatusModel.totalStatus = array;
				} else {
					operatingStatusModel.StatusNumber = System.Convert.ToInt32(pac._AdditionalCommand.Substring(0, 2), 16);
					operatingStatusModel.StatusValue = System.Convert.ToInt32(pac._AdditionalCommand.Substring(2, 2), 16);
					// Count is cleared in single form so consumers can tell it from the list form
					// by HasValue.
					operatingStatusModel.totalStatusCount = default(System.Nullable<int>);
					try {
						// With more than one pair, the same first byte is also read as an
						// access-control type. Every character after it is read as a big-endian
						// integer. For example, "010000000A" gives type 1 and value 10.
						if (pac._AdditionalCommand.Length > 4) {
							operatingStatusModel.AccessControlItemType = (MelsaLix.Models.OperatingModel.UniversalOperatingStatusModel.AccessControlType)System.Convert.ToInt32(pac._AdditionalCommand.Substring(0, 2), 16);
							// BitConverter.ToInt32 needs at least four bytes. A shorter tail
							// throws into the inner catch, which leaves the access-control fields
							// unset but still keeps StatusNumber/StatusValue and still raises the
							// event.
							operatingStatusModel.AccessControlValue = System.BitConverter.ToInt32(UAPDataTools.StringToByteArray(pac._AdditionalCommand.Substring(2)).Reverse<byte>().ToArray<byte>(), 0);
						}
					} catch (System.Exception) {
					}
				}
				this.DeviceUniversalStatusEvent?.Invoke(this, new UniversalStatusEvent(operatingStatusModel));
			} catch (System.Exception) {
			}
			return operatingStatusModel;
		}

		/// <summary>
		/// Decodes a curtain motor reply and returns the model; no event is raised here. The second
		/// byte "f8" means success. Otherwise the first byte picks Read/Modify and the second byte
		/// picks the status or setting page layout. Unknown codes, or a payload too short, leave
		/// only deviceID and whatever was set before the failure.
		/// </summary>
		private MelsaLix.Models.OperatingModel.CurtainMotorModel AnalyzeCurtainMotorResponse(MelsaLix.Models.UAPModel uapgram, UAPDataTools.Packet pac) {
			MelsaLix.Models.OperatingModel.CurtainMotorModel _curtainMotorModel = new MelsaLix.Models.OperatingModel.CurtainMotorModel();
			_curtainMotorModel.deviceID = UAPDataTools.ByteArrayToString(System.BitConverter.GetBytes(uapgram.src).Reverse<byte>().ToArray<byte>());
			try {
				// This test runs before the first-byte checks and ignores case, so any reply whose
				// second byte is f8 is treated as a success acknowledgement and nothing else is
				// parsed.
				if (pac._AdditionalCommand.Substring(2, 2).ToLower() == "f8") {
					_curtainMotorModel.typeOfSetting = MelsaLix.Models.OperatingModel.CurtainMotorModel.TypeOfSetting.Success;
					return _curtainMotorModel;
				}
				if (pac._AdditionalCommand.Substring(0, 2) == "00") {
					if (pac._AdditionalCommand.Substring(2, 2) == "00") {
						_curtainMotorModel.typeOfSetting = MelsaLix.Models.OperatingModel.CurtainMotorModel.TypeOfSetting.Read;
						_curtainMotorModel.CommandMode = MelsaLix.Models.OperatingModel.CurtainMotorModel.CommandModeType.status;
						_curtainMotorModel.page = System.Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
						// BitArray over one byte indexes from the least significant bit. For
						// example, flags 0x4A (01001010) give bits 0-2 = 0,1,0 → Close, bit 3 = 1
						// → Reverse and bit 6 = 1 → PullStart.
						System.Collections.BitArray bitArray = new System.Collections.BitArray(new byte[] {
							System.Convert.ToByte(pac._AdditionalCommand.Substring(6, 2), 16)
						});
						// The fifth byte is stored as a raw 0-255 value with no range check.
						int percentage = System.Convert.ToInt32(pac._AdditionalCommand.Substring(8, 2), 16);
						_curtainMotorModel.Percentage = percentage;
						// Bit 0-2 patterns other than the four listed (for example 110) leave
						// MotorMode at its default.
						if (bitArray[0] && bitArray[1] && bitArray[2])
							_curtainMotorModel.MotorMode = MelsaLix.Models.OperatingModel.CurtainMotorModel.MotorStatus.NA;
						else if (!bitArray[0] && !bitArray[1] && !bitArray[2])
							_curtainMotorModel.MotorMode = MelsaLix.Models.OperatingModel.CurtainMotorModel.MotorStatus.Open;
						else if (bitArray[0] && !bitArray[1] && !bitArray[2])
							_curtainMotorModel.MotorMode = MelsaLix.Models.OperatingModel.CurtainMotorModel.MotorStatus.Stop;
						else if (!bitArray[0] && bitArray[1] && !bitArray[2])
							_curtainMotorModel.MotorMode = MelsaLix.Models.OperatingModel.CurtainMotorModel.MotorStatus.Close;
						if (!bitArray[3])
							_curtainMotorModel.DirectionMode = MelsaLix.Models.OperatingModel.CurtainMotorModel.Direction.Forward;
						else
							_curtainMotorModel.DirectionMode = MelsaLix.Models.OperatingModel.CurtainMotorModel.Direction.Reverse;
						_curtainMotorModel.PullStart = bitArray[6];
					} else if (pac._AdditionalCommand.Substring(2, 2) == "01") {
						_curtainMotorModel.typeOfSetting = MelsaLix.Models.OperatingModel.CurtainMotorModel.TypeOfSetting.Read;
						_curtainMotorModel.CommandMode = MelsaLix.Models.OperatingModel.CurtainMotorModel.CommandModeType.setting;
						_curtainMotorModel.page = System.Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
						// The setting page uses a different flag layout from the status page:
						// direction is bit 0 and pull-start is bit 3, and there is no percentage
						// byte.
						System.Collections.BitArray bitArray = new System.Collections.BitArray(new byte[] {
							System.Convert.ToByte(pac._AdditionalCommand.Substring(6, 2), 16)
						});
						if (!bitArray[0])
							_curtainMotorModel.DirectionMode = MelsaLix.Models.OperatingModel.CurtainMotorModel.Direction.Forward;
						else
							_curtainMotorModel.DirectionMode = MelsaLix.Models.OperatingModel.CurtainMotorModel.Direction.Reverse;
						_curtainMotorModel.PullStart = bitArray[3];
					}
				} else if (pac._AdditionalCommand.Substring(0, 2) == "01") {
					// The Modify replies repeat the Read layouts exactly. Only typeOfSetting
					// differs.
					if (pac._AdditionalCommand.Substring(2, 2) == "00") {
						_curtainMotorModel.typeOfSetting = MelsaLix.Models.OperatingModel.CurtainMotorModel.TypeOfSetting.Modify;
						_curtainMotorModel.CommandMode = MelsaLix.Models.OperatingModel.CurtainMotorModel.CommandModeType.status;
						_curtainMotorModel.page = System.Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
						System.Collections.BitArray bitArray = new System.Collections.BitArray(new byte[] {
							System.Convert.ToByte(pac._AdditionalCommand.Substring(6, 2), 16)
						});
						int percentage = System.Convert.ToInt32(pac._AdditionalCommand.Substring(8, 2), 16);
						_curtainMotorModel.Percentage = percentage;
						if (bitArray[0] && bitArray[1] && bitArray[2])
							_curtainMotorModel.MotorMode = MelsaLix.Models.OperatingModel.CurtainMotorModel.MotorStatus.NA;
						else if (!bitArray[0] && !bitArray[1] && !bitArray[2])
							_curtainMotorModel.MotorMode = MelsaLix.Models.OperatingModel.CurtainMotorModel.MotorStatus.Open;
						else if (bitArray[0] && !bitArray[1] && !bitArray[2])
							_curtainMotorModel.MotorMode = MelsaLix.Models.OperatingModel.CurtainMotorModel.MotorStatus.Stop;
						else if (!bitArray[0] && bitArray[1] && !bitArray[2])
							_curtainMotorModel.MotorMode = MelsaLix.Models.OperatingModel.CurtainMotorModel.MotorStatus.Close;
						if (!bitArray[3])
							_curtainMotorModel.DirectionMode = MelsaLix.Models.OperatingModel.CurtainMotorModel.Direction.Forward;
						else
							_curtainMotorModel.DirectionMode = MelsaLix.Models.OperatingModel.CurtainMotorModel.Direction.Reverse;
						_curtainMotorModel.PullStart = bitArray[6];
					} else if (pac._AdditionalCommand.Substring(2, 2) == "01") {
						_curtainMotorModel.typeOfSetting = MelsaLix.Models.OperatingModel.CurtainMotorModel.TypeOfSetting.Modify;
						_curtainMotorModel.CommandMode = MelsaLix.Models.OperatingModel.CurtainMotorModel.CommandModeType.setting;
						_curtainMotorModel.page = System.Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
						System.Collections.BitArray bitArray = new System.Collections.BitArray(new byte[] {
							System.Convert.ToByte(pac._AdditionalCommand.Substring(6, 2), 16)
						});
						if (!bitArray[0])
							_curtainMotorModel.DirectionMode = MelsaLix.Models.OperatingModel.CurtainMotorModel.Direction.Forward;
						else
							_curtainMotorModel.DirectionMode = MelsaLix.Models.OperatingModel.CurtainMotorModel.Direction.Reverse;
						_curtainMotorModel.PullStart = bitArray[3];
					}
				}
			} catch (System.Exception) {
			}
			return _curtainMotorModel;
		}

		/// <summary>
		/// Decodes a thermostat reply. Second byte "00" builds a status model and raises
		/// DeviceHVACStatusEvent. Second byte "01" builds a setting model and raises
		/// DeviceHVACSettingEvent. Any other value does nothing. A parse error is written to the
		/// console and no event is raised.
		/// </summary>
		private void AnalyzeThermostatResponse(MelsaLix.Models.UAPModel uapgram, UAPDataTools.Packet pac) {
			try {
				if (pac._AdditionalCommand.Substring(2, 2) == "00") {
					MelsaLix.Models.PropertyModel.ThermostatStatusModel thermostatStatusModel = new MelsaLix.Models.PropertyModel.ThermostatStatusModel();
					thermostatStatusModel.deviceID = UAPDataTools.ByteArrayToString(System.BitConverter.GetBytes(uapgram.src).Reverse<byte>().ToArray<byte>());
					// Unlike the curtain parser, any first byte other than "00" counts as Modify.
					if (pac._AdditionalCommand.Substring(0, 2) == "00")
						thermostatStatusModel.ModeOfSetting = MelsaLix.Models.PropertyModel.ThermostatStatusModel.StatusMode.Read;
					else
						thermostatStatusModel.ModeOfSetting = MelsaLix.Models.PropertyModel.ThermostatStatusModel.StatusMode.Modify;
					thermostatStatusModel.Page = System.Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
					System.Collections.BitArray bitArray = new System.Collections.BitArray(new byte[] {
						System.Convert.ToByte(pac._AdditionalCommand.Substring(6, 2), 16)
					});
					// The flag byte at character 6 holds power (bit 0), mode (bits 1-2) and
					// temperature unit (bit 5).
					if (bitArray[0])
						thermostatStatusModel.DevicePower = MelsaLix.Models.PropertyModel.ThermostatStatusModel.Power.ON;
					else
						thermostatStatusModel.DevicePower = MelsaLix.Models.PropertyModel.ThermostatStatusModel.Power.OFF;
					// Bits 1 and 2 both set matches no branch and leaves DeviceMode at its
					// default.
					if (!bitArray[1] && !bitArray[2]) {
						thermostatStatusModel.DeviceMode = MelsaLix.Models.PropertyModel.ThermostatStatusModel.Mode.Cool;
					} else if (bitArray[1] && !bitArray[2]) {
						thermostatStatusModel.DeviceMode = MelsaLix.Models.PropertyModel.ThermostatStatusModel.Mode.Heat;
					} else if (!bitArray[1] && bitArray[2]) {
						thermostatStatusModel.DeviceMode = MelsaLix.Models.PropertyModel.ThermostatStatusModel.Mode.Dry;
					}
					if (bitArray[5])
						thermostatStatusModel.DeviceTempUnit = MelsaLix.Models.PropertyModel.ThermostatStatusModel.Unit.Farenhite;
					else
						thermostatStatusModel.DeviceTempUnit = MelsaLix.Models.PropertyModel.ThermostatStatusModel.Unit.Celcius;
					// The fan byte's bits 0-1 cover all four combinations, so DevieFan is always
					// assigned once this byte parses.
					bitArray = new System.Collections.BitArray(new byte[] {
						System.Convert.ToByte(pac._AdditionalCommand.Substring(8, 2), 16)
					});
					if (!bitArray[0] && !bitArray[1])
						thermostatStatusModel.DevieFan = MelsaLix.Models.PropertyModel.ThermostatStatusModel.FAN.LOW;
					if (bitArray[0] && !bitArray[1])
						thermostatStatusModel.DevieFan = MelsaLix.Models.PropertyModel.ThermostatStatusModel.FAN.MED;
					if (!bitArray[0] && bitArray[1])
						thermostatStatusModel.DevieFan = MelsaLix.Models.PropertyModel.ThermostatStatusModel.FAN.HIGH;
					if (bitArray[0] && bitArray[1])
						thermostatStatusModel.DevieFan = MelsaLix.Models.PropertyModel.ThermostatStatusModel.FAN.AUTO;
					// Each 16-bit value arrives low byte first, so the two pairs are swapped
					// before parsing. For example, "2C01" at character 12 becomes "012C" = 300,
					// stored without scaling.
					int setPointTemp = System.Convert.ToInt32(pac._AdditionalCommand.Substring(14, 2) + pac._AdditionalCommand.Substring(12, 2), 16);
					thermostatStatusModel.SetPointTemp = setPointTemp;
					int roomTemp = System.Convert.ToInt32(pac._AdditionalCommand.Substring(18, 2) + pac._AdditionalCommand.Substring(16, 2), 16);
					thermostatStatusModel.RoomTemp = roomTemp;
					bitArray = new System.Collections.BitArray(new byte[] {
						System.Convert.ToByte(pac._AdditionalCommand.Substring(20, 2), 16)
					});
					if (bitArray[0])
						thermostatStatusModel.FrostProtection = 1;
					else
						thermostatStatusModel.FrostProtection = 0;
					// Valve is the text of bits 1-4 joined, for example "TrueFalseFalseTrue", not
					// a number.
					thermostatStatusModel.Valve = bitArray[1].ToString() + bitArray[2].ToString() + bitArray[3].ToString() + bitArray[4].ToString();
					this.DeviceHVACStatusEvent?.Invoke(this, new HVACStatusOperatingEvent(thermostatStatusModel));
				} else if (pac._AdditionalCommand.Substring(2, 2) == "01") {
					MelsaLix.Models.PropertyModel.ThermostatSettingModel thermostatSettingModel = new MelsaLix.Models.PropertyModel.ThermostatSettingModel();
					thermostatSettingModel.deviceID = UAPDataTools.ByteArrayToString(System.BitConverter.GetBytes(uapgram.src).Reverse<byte>().ToArray<byte>());
					if (pac._AdditionalCommand.Substring(0, 2) == "00")
						thermostatSettingModel.ModeOfSetting = MelsaLix.Models.PropertyModel.ThermostatSettingModel.StatusMode.Read;
					else
						thermostatSettingModel.ModeOfSetting = MelsaLix.Models.PropertyModel.ThermostatSettingModel.StatusMode.Modify;
					// The setting flags byte holds factory reset (bit 0), child lock (bit 1),
					// power-on behaviour (bits 2-4) and unit (bits 5-7).
					System.Collections.BitArray bitArray = new System.Collections.BitArray(new byte[] {
						System.Convert.ToByte(pac._AdditionalCommand.Substring(6, 2), 16)
					});
					if (bitArray[0])
						thermostatSettingModel.ResetFactory = 1;
					else
						thermostatSettingModel.ResetFactory = 0;
					if (bitArray[1])
						thermostatSettingModel.ChildMode = MelsaLix.Models.PropertyModel.ThermostatSettingModel.ChildLock.Lock;
					else
						thermostatSettingModel.ChildMode = MelsaLix.Models.PropertyModel.ThermostatSettingModel.ChildLock.Unlock;
					// Bit 2-4 patterns other than the three listed leave PowerMode at its default.
					if (!bitArray[2] && !bitArray[3] && !bitArray[4]) {
						thermostatSettingModel.PowerMode = MelsaLix.Models.PropertyModel.ThermostatSettingModel.PowerState.AlwaysOff;
					} else if (bitArray[2] && !bitArray[3] && !bitArray[4]) {
						thermostatSettingModel.PowerMode = MelsaLix.Models.PropertyModel.ThermostatSettingModel.PowerState.AlwaysOn;
					} else if (!bitArray[2] && bitArray[3] && !bitArray[4]) {
						thermostatSettingModel.PowerMode = MelsaLix.Models.PropertyModel.ThermostatSettingModel.PowerState.PreviousStatus;
					}
					// The unit is set only when bits 6 and 7 are clear; any other pattern leaves
					// it at its default.
					if (!bitArray[5] && !bitArray[6] && !bitArray[7]) {
						thermostatSettingModel.DeviceTempUnit = MelsaLix.Models.PropertyModel.ThermostatSettingModel.Unit.Celcius;
					} else if (bitArray[5] && !bitArray[6] && !bitArray[7]) {
						thermostatSettingModel.DeviceTempUnit = MelsaLix.Models.PropertyModel.ThermostatSettingModel.Unit.Farenhite;
					}
					// Convert.ToInt16 with base 16 reads four hex digits as two's complement, so
					// negative values come through. For example, "F6FF" → "FFF6" → -10.
					thermostatSettingModel.LimitUp = System.Convert.ToInt16(pac._AdditionalCommand.Substring(10, 2) + pac._AdditionalCommand.Substring(8, 2), 16);
					thermostatSettingModel.LimitDown = System.Convert.ToInt16(pac._AdditionalCommand.Substring(14, 2) + pac._AdditionalCommand.Substring(12, 2), 16);
					thermostatSettingModel.TempCalibration = System.Convert.ToInt16(pac._AdditionalCommand.Substring(18, 2) + pac._AdditionalCommand.Substring(16, 2), 16);
					thermostatSettingModel.Threshold = System.Convert.ToInt16(pac._AdditionalCommand.Substring(22, 2) + pac._AdditionalCommand.Substring(20, 2), 16);
					bitArray = new System.Collections.BitArray(new byte[] {
						System.Convert.ToByte(pac._AdditionalCommand.Substring(24, 2), 16)
					});
					// A second flags byte at character 24 holds frost protection (bit 0) and
					// function mode (bits 1-3).
					if (bitArray[0])
						thermostatSettingModel.FrostProtection = 1;
					else
						thermostatSettingModel.FrostProtection = 0;
					if (!bitArray[1] && !bitArray[2] && !bitArray[3])
						thermostatSettingModel.DeviceFunctionMode = MelsaLix.Models.PropertyModel.ThermostatSettingModel.FunctionMode.HVAC;
					else if (bitArray[1] && !bitArray[2] && !bitArray[3])
						thermostatSettingModel.DeviceFunctionMode = MelsaLix.Models.PropertyModel.ThermostatSettingModel.FunctionMode.FH;
					this.DeviceHVACSettingEvent?.Invoke(this, new HVACSettingOperatingEvent(thermostatSettingModel));
				}
			} catch (System.Exception ex) {
				System.Console.WriteLine("Thermostat Excetopn " + ex.ToString());
			}
		}

		/// <summary>
		/// Decodes an IR device reply. For a Read reply (first byte "00"), the second byte picks
		/// the sub-mode and DeviceIRStatusEvent is raised for any second byte. For a Modify reply
		/// (first byte "01"), only a DIY command reply raises the event. All exceptions are
		/// swallowed.
		/// </summary>
		private void AnalyzeIRResponse(MelsaLix.Models.UAPModel uapgram, UAPDataTools.Packet pac) {
			try {
				if (pac._AdditionalCommand.Substring(0, 2) == "00") {
					MelsaLix.Models.OperatingModel.IRDeviceModel iRDevice = new MelsaLix.Models.OperatingModel.IRDeviceModel();
					iRDevice.deviceID = UAPDataTools.ByteArrayToString(System.BitConverter.GetBytes(uapgram.src).Reverse<byte>().ToArray<byte>());
					iRDevice.typeOfSetting = MelsaLix.Models.OperatingModel.IRDeviceModel.TypeOfSetting.Read;
					// Sub-command "00" carries only the page number.
					if (pac._AdditionalCommand.Substring(2, 2) == "00") {
						iRDevice.page = System.Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
					} else if (pac._AdditionalCommand.Substring(2, 2) == "01") {
						iRDevice.page = System.Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
						iRDevice.modeOfSetting = MelsaLix.Models.OperatingModel.IRDeviceModel.ModeOfSetting.Parameter;
						// Parameter type values other than "00" and "01" leave parameterModeType
						// unassigned.
						if (pac._AdditionalCommand.Substring(6, 2) == "00")
							iRDevice.parameterModeType = MelsaLix.Models.OperatingModel.IRDeviceModel.ParameterModeType.Command;
						else if (pac._AdditionalCommand.Substring(6, 2) == "01")
							iRDevice.parameterModeType = MelsaLix.Models.OperatingModel.IRDeviceModel.ParameterModeType.Label;
						// The sub-device byte is cast straight to the enum with no range check.
						short subDeviceType = System.Convert.ToInt16(pac._AdditionalCommand.Substring(8, 2), 16);
						iRDevice.subDeviceType = (MelsaLix.Models.OperatingModel.IRDeviceModel.SubDeviceType)subDeviceType;
						// The same two-byte field at character 10 means packet length for Command
						// and database code index otherwise.
						if (iRDevice.parameterModeType == MelsaLix.Models.OperatingModel.IRDeviceModel.ParameterModeType.Command)
							iRDevice.PacketLenght = System.Convert.ToInt32(pac._AdditionalCommand.Substring(10, 4), 16);
						else
							iRDevice.DbCodeIndex = System.Convert.ToInt32(pac._AdditionalCommand.Substring(10, 4), 16);
						// The command code is kept as the raw hex text of everything after
						// character 14.
						iRDevice.commandCode = pac._AdditionalCommand.Substring(14);
					} else if (pac._AdditionalCommand.Substring(2, 2) == "02") {
						iRDevice.page = System.Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
						iRDevice.modeOfSetting = MelsaLix.Models.OperatingModel.IRDeviceModel.ModeOfSetting.Emitter;
					} else if (pac._AdditionalCommand.Substring(2, 2) == "03") {
						iRDevice.page = System.Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
						iRDevice.modeOfSetting = MelsaLix.Models.OperatingModel.IRDeviceModel.ModeOfSetting.DIY;
						iRDevice.subDeviceType = MelsaLix.Models.OperatingModel.IRDeviceModel.SubDeviceType.DIY;
						if (pac._AdditionalCommand.Substring(6, 2) == "00")
							iRDevice.dIYModeType = MelsaLix.Models.OperatingModel.IRDeviceModel.DIYModeType.Command;
						if (pac._AdditionalCommand.Substring(6, 2) == "01") {
							iRDevice.dIYModeType = MelsaLix.Models.OperatingModel.IRDeviceModel.DIYModeType.Label;
							iRDevice.DIYCommandID = System.Convert.ToInt32(pac._AdditionalCommand.Substring(8, 2), 16);
							// A lowercase "f5" where the length would begin marks an entry with no
							// stored name.
							if (pac._AdditionalCommand.Substring(10, 2) != "f5") {
								iRDevice.PacketLenght = System.Convert.ToInt32(pac._AdditionalCommand.Substring(10, 4), 16);
								try {
									string str = pac._AdditionalCommand.Substring(14);
									// The name bytes are decoded as UTF-8. If the hex cannot be
									// turned into bytes, the numeric command ID becomes the name.
									iRDevice.DIYCommandName = System.Text.Encoding.UTF8.GetString(UAPDataTools.StringToByteArray(str));
								} catch (System.Exception) {
									iRDevice.DIYCommandName = iRDevice.DIYCommandID.ToString();
								}
							} else {
								iRDevice.DIYCommandName = "NO NAME";
							}
						}
						if (pac._AdditionalCommand.Substring(6, 2) == "02") {
							iRDevice.page = System.Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
							iRDevice.dIYModeType = MelsaLix.Models.OperatingModel.IRDeviceModel.DIYModeType.Format;
						}
					} else if (pac._AdditionalCommand.Substring(2, 2) == "04") {
						iRDevice.page = System.Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
						iRDevice.modeOfSetting = MelsaLix.Models.OperatingModel.IRDeviceModel.ModeOfSetting.SendRaw;
					}
					// Raised for every Read reply, even when the second byte matched no
					// sub-command and only page-less defaults are set.
					this.DeviceIRStatusEvent?.Invoke(this, new IROperatingEvent(iRDevice));
				}
				// This is a separate test, not an else-if; the first byte cannot match both, so at
				// most one model is built.
				if (pac._AdditionalCommand.Substring(0, 2) == "01") {
					MelsaLix.Models.OperatingModel.IRDeviceModel iRDevice = new MelsaLix.Models.OperatingModel.IRDeviceModel();
					iRDevice.deviceID = UAPDataTools.ByteArrayToString(System.BitConverter.GetBytes(uapgram.src).Reverse<byte>().ToArray<byte>());
					iRDevice.typeOfSetting = MelsaLix.Models.OperatingModel.IRDeviceModel.TypeOfSetting.Modify;
					if (pac._AdditionalCommand.Substring(2, 2) == "03") {
						iRDevice.page = System.Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
						iRDevice.modeOfSetting = MelsaLix.Models.OperatingModel.IRDeviceModel.ModeOfSetting.DIY;
						iRDevice.subDeviceType = MelsaLix.Models.OperatingModel.IRDeviceModel.SubDeviceType.DIY;
						// Only the DIY Command sub-mode is handled for Modify. The length is read
						// before the mode and ID, so a short payload throws before any field after
						// it is set.
						if (pac._AdditionalCommand.Substring(6, 2) == "00") {
							try {
								iRDevice.PacketLenght = System.Convert.ToInt32(pac._AdditionalCommand.Substring(10, 4), 16);
								iRDevice.dIYModeType = MelsaLix.Models.OperatingModel.IRDeviceModel.DIYModeType.Command;
								iRDevice.DIYCommandID = System.Convert.ToInt32(pac._AdditionalCommand.Substring(8, 2), 16);
								// The event sits inside the inner try, so a failed Modify parse
								// raises nothing.
								this.DeviceIRStatusEvent?.Invoke(this, new IROperatingEvent(iRDevice));
							} catch (System.Exception) {
							}
						}
					}
				}
			} catch (System.Exception) {
			}
		}

		/// <summary>
		/// Decodes a scene management reply. First byte "00" (Read) parses one of five
		/// sub-commands, "01" (Modify) parses only the scene-command result, and "f5" reports no
		/// support with deviceID "notsupport". Each branch raises DeviceSceneManagementEvent. Any
		/// exception stops processing without an event.
		/// </summary>
		private void AnalyzeSceneManagementResponse(MelsaLix.Models.UAPModel uapgram, UAPDataTools.Packet pac) {
			try {
				if (pac._AdditionalCommand.Substring(0, 2) == "00") {
					MelsaLix.Models.PropertyModel.DeviceScenarioModel DeviceScenarioModel = new MelsaLix.Models.PropertyModel.DeviceScenarioModel();
					DeviceScenarioModel.deviceID = UAPDataTools.ByteArrayToString(System.BitConverter.GetBytes(uapgram.src).Reverse<byte>().ToArray<byte>());
					DeviceScenarioModel.TypeOfSetting = MelsaLix.Models.PropertyModel.DeviceScenarioModel.ScenarioTypeOfSetting.Read;
					// Under Read, sub-command "00" only sets ModeOfSetting to Remove.
					if (pac._AdditionalCommand.Substring(2, 2) == "00")
						DeviceScenarioModel.ModeOfSetting = MelsaLix.Models.PropertyModel.DeviceScenarioModel.ScenarioModeOfSetting.Remove;
					if (pac._AdditionalCommand.Substring(2, 2) == "01") {
						DeviceScenarioModel.ModeOfSetting = MelsaLix.Models.PropertyModel.DeviceScenarioModel.ScenarioModeOfSetting.ChannelType;
						DeviceScenarioModel.Channel = System.Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
						// Channel 255 asks for all channels. Each later byte is then one channel's
						// type. For example, "0001FF0102" gives AllChannelsType [1, 2].
						if (DeviceScenarioModel.Channel < 255)
							DeviceScenarioModel.TypeOfChannel = (MelsaLix.Models.PropertyModel.DeviceScenarioModel.ScenarioTypeOfChannel)System.Convert.ToInt32(pac._AdditionalCommand.Substring(6, 2), 16);
						else {
							string subCommand = pac._AdditionalCommand.Substring(6);
							DeviceScenarioModel.AllChannelsType = new System.Collections.Generic.List<MelsaLix.Models.PropertyModel.DeviceScenarioModel.ScenarioTypeOfChannel>();
							// The loop steps two characters at a time. An odd-length tail makes
							// Substring throw, which ends parsing without an event.
							for (int i = 0; i < subCommand.Length; i += 2) {
								DeviceScenarioModel.AllChannelsType.Add((MelsaLix.Models.PropertyModel.DeviceScenarioModel.ScenarioTypeOfChannel)System.Convert.ToInt32(subCommand.Substring(i, 2), 16));
							}
						}
					}
					if (pac._AdditionalCommand.Substring(2, 2) == "02") {
						DeviceScenarioModel.ModeOfSetting = MelsaLix.Models.PropertyModel.DeviceScenarioModel.ScenarioModeOfSetting.ChannelSceneTotal;
						DeviceScenarioModel.Channel = System.Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
						DeviceScenarioModel.State = (MelsaLix.Models.PropertyModel.DeviceScenarioModel.ScenarioTypeOfState)System.Convert.ToInt32(pac._AdditionalCommand.Substring(6, 2), 16);
						DeviceScenarioModel.CurrentChannelStateTotalSceneCount = System.Convert.ToInt32(pac._AdditionalCommand.Substring(8, 2), 16);
						DeviceScenarioModel.CurrentChannelStateTotalSceneLenght = System.Convert.ToInt32(pac._AdditionalCommand.Substring(10, 2), 16);
						DeviceScenarioModel.CurrentChannelStateTotalSceneInUse = System.Convert.ToInt32(pac._AdditionalCommand.Substring(12, 2), 16);
						// Scene IDs are taken from every remaining byte, not limited to the in-use
						// count. With an in-use count of zero, SceneIds stays null.
						if (DeviceScenarioModel.CurrentChannelStateTotalSceneInUse > 0) {
							string subCommand = pac._AdditionalCommand.Substring(14);
							DeviceScenarioModel.SceneIds = new System.Collections.Generic.List<int>();
							for (int i = 0; i < subCommand.Length; i += 2) {
								DeviceScenarioModel.SceneIds.Add(System.Convert.ToInt32(subCommand.Substring(i, 2), 16));
							}
						}
					}
					if (pac._AdditionalCommand.Substring(2, 2) == "03") {
						DeviceScenarioModel.ModeOfSetting = MelsaLix.Models.PropertyModel.DeviceScenarioModel.ScenarioModeOfSetting.TotalChannel;
						DeviceScenarioModel.TotalChannels = System.Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
						DeviceScenarioModel.TotalSceneItems = System.Convert.ToInt32(pac._AdditionalCommand.Substring(6, 2), 16);
						DeviceScenarioModel.TotalSceneItemsLenght = System.Convert.ToInt32(pac._AdditionalCommand.Substring(8, 2), 16);
					}
					if (pac._AdditionalCommand.Substring(2, 2) == "04") {
						DeviceScenarioModel.ModeOfSetting = MelsaLix.Models.PropertyModel.DeviceScenarioModel.ScenarioModeOfSetting.SceneCommand;
						DeviceScenarioModel.Channel = System.Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
						DeviceScenarioModel.CurrentSceneNumber = System.Convert.ToInt32(pac._AdditionalCommand.Substring(6, 2), 16);
						DeviceScenarioModel.State = (MelsaLix.Models.PropertyModel.DeviceScenarioModel.ScenarioTypeOfState)System.Convert.ToInt32(pac._AdditionalCommand.Substring(8, 2), 16);
						DeviceScenarioModel.ItemStructure = new MelsaLix.Models.PropertyModel.DeviceScenarioModel.SceneItemStructure();
						// The destination ID (16 hex characters, 8 bytes) and UAP code (4
						// characters) are kept as hex text. The length byte is parsed and the
						// payload is the remainder as text.
						DeviceScenarioModel.ItemStructure.DestinationDeviceID = pac._AdditionalCommand.Substring(10, 16);
						DeviceScenarioModel.ItemStructure.UAPCode = pac._AdditionalCommand.Substring(26, 4);
						DeviceScenarioModel.ItemStructure.PacketLenght = System.Convert.ToInt32(pac._AdditionalCommand.Substring(30, 2), 16);
						DeviceScenarioModel.ItemStructure.Payload = pac._AdditionalCommand.Substring(32);
					}
					this.DeviceSceneManagementEvent?.Invoke(this, new SceneManagementPropertyEvent(DeviceScenarioModel));
				}
				if (pac._AdditionalCommand.Substring(0, 2) == "01") {
					MelsaLix.Models.PropertyModel.DeviceScenarioModel DeviceScenarioModel = new MelsaLix.Models.PropertyModel.DeviceScenarioModel();
					DeviceScenarioModel.deviceID = UAPDataTools.ByteArrayToString(System.BitConverter.GetBytes(uapgram.src).Reverse<byte>().ToArray<byte>());
					DeviceScenarioModel.TypeOfSetting = MelsaLix.Models.PropertyModel.DeviceScenarioModel.ScenarioTypeOfSetting.Modify;
					if (pac._AdditionalCommand.Substring(2, 2) == "04") {
						DeviceScenarioModel.ModeOfSetting = MelsaLix.Models.PropertyModel.DeviceScenarioModel.ScenarioModeOfSetting.SceneCommand;
						DeviceScenarioModel.Channel = System.Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
						DeviceScenarioModel.CurrentSceneNumber = System.Convert.ToInt32(pac._AdditionalCommand.Substring(6, 2), 16);
						DeviceScenarioModel.State = (MelsaLix.Models.PropertyModel.DeviceScenarioModel.ScenarioTypeOfState)System.Convert.ToInt32(pac._AdditionalCommand.Substring(8, 2), 16);
						// The result byte is compared case-insensitively. Values other than f5 and
						// f8 leave ModifyOperationResult at its default.
						if (pac._AdditionalCommand.Substring(10, 2).ToLower() == "f5") {
							DeviceScenarioModel.ModifyOperationResult = MelsaLix.Models.PropertyModel.DeviceScenarioModel.OperationResult.failed;
						}
						if (pac._AdditionalCommand.Substring(10, 2).ToLower() == "f8") {
							DeviceScenarioModel.ModifyOperationResult = MelsaLix.Models.PropertyModel.DeviceScenarioModel.OperationResult.successful;
						}
					}
					this.DeviceSceneManagementEvent?.Invoke(this, new SceneManagementPropertyEvent(DeviceScenarioModel));
				}
				// An "f5" first byte means the device rejected the request. The model carries only
				// the "notsupport" marker so listeners can tell it from a real reply.
				if (pac._AdditionalCommand.Substring(0, 2).ToLower() == "f5") {
					MelsaLix.Models.PropertyModel.DeviceScenarioModel DeviceScenarioModel = new MelsaLix.Models.PropertyModel.DeviceScenarioModel();
					DeviceScenarioModel.deviceID = "notsupport";
					this.DeviceSceneManagementEvent?.Invoke(this, new SceneManagementPropertyEvent(DeviceScenarioModel));
				}
			} catch (System.Exception) {
			}
		}

		/// <summary>
		/// Forwards the unparsed gram and packet to DeviceDataPointStatusEvent, leaving decoding to
		/// the listener.
		/// </summary>
		private void InvokeDataPointReader(MelsaLix.Models.UAPModel uapgram, UAPDataTools.Packet pac) {
			this.DeviceDataPointStatusEvent?.Invoke(this, new DataPointStatusEvent(uapgram, pac));
		}
	}
}
