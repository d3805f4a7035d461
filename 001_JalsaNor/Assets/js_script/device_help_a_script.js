// The hotspot help page (PrivacyPolicyActivity): nothing to do but show the text.
