// The reset help page (PrivacyPolicyActivity): nothing to do but show the text.
